/*
 * Builds two kinds of interactive floor objects: honey patches that slow players who stand in
 * them, and crates that slide one tile when a player pushes into them. GenericSlowingThing counts
 * down its own lifetime each Update and debuffs overlapping players on the host. When a player
 * steps out of a spreading patch, it queues itself for Recall, which spawns smaller patches that
 * do not spread and copies them to clients by network instruction. GenericPushableThing builds up
 * a push vector from player collisions until it passes a threshold, tests the destination against
 * static colliders and then slides there over several updates. It reserves the destination with a
 * buffer collider and sends the direction to clients so they run the same slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Watchers;
using SoG.Modding;
using SoG.Tilemap;

namespace SoG
{
    /// <summary>
    /// Lives for iDeath updates once SetInfo has given it a collider; until then Update does
    /// nothing at all.
    /// </summary>
    public class GenericSlowingThing : DynamicEnvironment
    {
        /// <summary>
        /// Holds the game's own player dictionary, not a copy, so players who join later are still
        /// checked.
        /// </summary>
        private Dictionary<long, PlayerView> dixPlayers;

        /// <summary>
        /// Lifetime in Update calls; the last 60 of them fade the patch out.
        /// </summary>
        public int iDeath = 1200;

        public bool bActivated = true;

        public float fMoveSpeedDebuff = 0.6f;

        private bool bClient;

        /// <summary>
        /// Updates counted since the collider was set; compared against iDeath for the fade and
        /// removal.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Players waiting for a spread patch in the next Recall; a player can appear more than
        /// once.
        /// </summary>
        public List<PlayerView> lxCreateMoreHoneyAt = new List<PlayerView>();

        /// <summary>
        /// Per player, a countdown that is set to 60 while the player is inside and ticks down
        /// after they leave; despite the name it counts down, not up.
        /// </summary>
        public Dictionary<PlayerView, int> dxiTimeSinceInside = new Dictionary<PlayerView, int>();

        /// <summary>
        /// Players never seen inside count as 0, so no spread is triggered for them.
        /// </summary>
        public int GetTimeOutside(PlayerView xView)
        {
            if (!this.dxiTimeSinceInside.ContainsKey(xView))
            {
                return 0;
            }
            return this.dxiTimeSinceInside[xView];
        }

        public bool bCanSpread;

        public Collider colDebuffCollider;

        /// <summary>
        /// The network role is read once here, so a patch keeps the role it had when it was
        /// created.
        /// </summary>
        public GenericSlowingThing()
        {
            this.dixPlayers = Program.GetTheGame().dixPlayers;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.bClient = true;
            }
        }

        /// <summary>
        /// Spawns a non-spreading honey patch at v2Pos, shows it, and on the server repeats it on
        /// clients through OnNetworkInstruction.
        /// </summary>
        public void CreateSpreadEffect(Vector2 v2Pos)
        {

            // A child patch lasts only as long as its parent has left, but at least 120 updates,
            // so patches spawned late do not vanish at once.
            int iLifeTime = this.iDeath - this.iCounter;

            if (iLifeTime < 120)
            {
                iLifeTime = 120;
            }

            // Worked values: difficulty 0 gives 0.5 - 1 * 0.05 = 0.45, difficulty 2 gives 0.35,
            // and difficulty 4 gives 0.25, which the floor below raises to 0.3.
            float fSlowStrength = 0.5f - (CAS.DifficultySetting + 1) * 0.05f;

            if (fSlowStrength < 0.3f)
            {
                fSlowStrength = 0.3f;
            }

            // Upper and lower honey sprites both get a watcher that drives their animation for the
            // same iLifeTime as the collider.
            var fx = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneySmallAbove, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(fx.xRenderComponent.AsAnimated(), 2, iLifeTime,new ushort[]{}), true);

            var fx2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneySmallBelow, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(fx2.xRenderComponent.AsAnimated(), 2, iLifeTime,new ushort[]{}), true);

            // The codex returns the base type, so the cast assumes this object type is built as a
            // GenericSlowingThing.
            GenericSlowingThing genericSlowingThing = (GenericSlowingThing)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CloudEffect_QueenBee_HoneySlow, v2Pos, 0f, 1);

            // Passing false for bCanSpread stops child patches from spreading again, which limits
            // spreading to one generation.
            genericSlowingThing.SetInfo(new SphereCollider(6 , Vector2.Zero, genericSlowingThing.xTransform, 0f, genericSlowingThing), fSlowStrength, iLifeTime, false);

            // The child uses the parent's collision layers, so it hits the same things.
            genericSlowingThing.colDebuffCollider.ibitLayers = this.colDebuffCollider.ibitLayers;

            
            // Only the server sends; a client running this from OnNetworkInstruction will not echo
            // the instruction back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(new float[]
                {
                    0f,
                    v2Pos.X,
                    v2Pos.Y
                });
            }
            
        }
        
        /// <summary>
        /// Instruction 0 carries a spawn position as [0, x, y], as sent by CreateSpreadEffect.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0f)
            {
                this.CreateSpreadEffect(new Vector2(p_af[1],p_af[2]));
            }
        }

        /// <summary>
        /// Runs after Update has added this patch to the entity master's recall list, and handles
        /// every player queued since the last Recall.
        /// </summary>
        public override void Recall()
        {
            int iPatchesPerPlayer = 1;


            foreach (PlayerView current in this.lxCreateMoreHoneyAt)
            {
                Vector2 v2PlayerPos = current.xEntity.xTransform.v2Pos;
                for (int i = 0; i < iPatchesPerPlayer; i++)
                {
                    // Offset is a random direction scaled by a random factor in [0, 2), so each
                    // new patch lands within 2 units of the player.
                    Vector2 v2Pos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1f * 2f * (float)CAS.RandomInVisual.NextDouble() + v2PlayerPos;
                    CreateSpreadEffect(v2Pos);
                }
            }
            // The queue is emptied so the same requests are not handled twice.
            this.lxCreateMoreHoneyAt.Clear();
        }
        public override void Update()
        {
            // A patch whose SetInfo has not run yet has no collider and does nothing, not even
            // count its lifetime.
            if (this.colDebuffCollider == null)
            {
                return;
            }
            this.iCounter++;
            // Example with iDeath 1200: at counter 1170 alpha is 1 - (1170 - 1140) / 60 = 0.5, and
            // at 1200 the patch is marked for removal.
            if (this.iCounter > this.iDeath - 60)
            {
                this.xRenderComponent.fAlpha = 1f - ((this.iCounter - (this.iDeath - 60)) / 60f);
                if (this.iCounter >= this.iDeath)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
            }
            // Every role, clients included, marks overlapping players as being in honey; the value
            // 2 is what the spread check below compares against 0.
            foreach (PlayerView current in this.dixPlayers.Values)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colDebuffCollider,current.xEntity.xCollisionComponent.xMovementCollider))
                {
                    current.xEntity.xRunningInShit.iRunningInHoney = 2;
                }
            }

            // Clients and deactivated patches only keep the honey flag; debuffs and spreading are
            // decided on the host.
            if (this.bClient || !this.bActivated)
            {
                return;
            }
            foreach (PlayerView current in this.dixPlayers.Values)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colDebuffCollider, current.xEntity.xCollisionComponent.xMovementCollider))
                {
                    // The debuff is applied again on each overlapping update with the same
                    // HoneySlow id.
                    current.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(BaseStats.BuffOrDebuffID.HoneySlow, this.fMoveSpeedDebuff), false);
                    if (this.bCanSpread)
                    {
                        // Re-armed to 60 each update inside, so the countdown starts only after
                        // the player leaves.
                        this.dxiTimeSinceInside[current] = 60;
                    }
                }
                else if (this.bCanSpread)
                {
                    // After leaving, the countdown runs 59 down to 0, and on each even value (58,
                    // 56 … 0, thirty in all) a patch is requested, unless the player's honey flag
                    // is 0 by then.
                    if (this.GetTimeOutside(current) > 0)
                    {
                        this.dxiTimeSinceInside[current] = this.dxiTimeSinceInside[current] - 1;

                        if (this.dxiTimeSinceInside[current] % 2 == 0)
                        {
                            if (current.xEntity.xRunningInShit.iRunningInHoney == 0)
                            {
                                this.lxCreateMoreHoneyAt.Add(current);
                                // This patch is added to the recall list once per request,
                                // alongside the queued player.
                                Program.game.xEntityMaster.lxToRecall.Add(this);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The collider must be set through here before Update does anything; bCanSpread defaults
        /// to true for patches placed directly.
        /// </summary>
        public void SetInfo(Collider col, float fSlowStrength, int iLifeTime, bool bCanSpread = true)
        {
            this.bCanSpread = bCanSpread;
            this.colDebuffCollider = col;
            this.fMoveSpeedDebuff = fSlowStrength;
            this.iDeath = iLifeTime;
        }
        public override void Setup()
        {
            // Rendered in the below-sorted layer so the honey draws under entities.
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(this.xRenderComponent);
            // Marks the patch to be created on clients as well.
            this.bInstantiateInNetwork = true;
        }
    }
    /// <summary>
    /// A block that moves a fixed distance along one axis when pushed long enough, moving any
    /// pushable blocks in its way along with it.
    /// </summary>
    public class GenericPushableThing : DynamicEnvironment
    {
        /// <summary>
        /// Animation direction bytes in which blocking by static colliders is ignored during a
        /// push.
        /// </summary>
        public List<byte> lbyAlwaysAllowPush = new List<byte>();

        /// <summary>
        /// Built-up push force; each axis must pass ±40 to start a move, and it decays by 1 per
        /// idle update.
        /// </summary>
        public Vector2 v2PushDir = Vector2.Zero;

        public Vector2 v2TargetPos = Vector2.Zero;

        /// <summary>
        /// Slide distances for horizontal and vertical moves, set by SetInfo.
        /// </summary>
        public int iPushLengthX;

        public int iPushLengthY;

        /// <summary>
        /// Unit axis vector of the current or last move.
        /// </summary>
        public Vector2 v2TravelDir = Vector2.Zero;

        /// <summary>
        /// Static collider on layer 20 that marks where the block is headed, so other pushables see
        /// that spot as taken.
        /// </summary>
        public BoxCollider colBufferCollider;

        private bool bInfoSet;

        public SortedAnimated.SortedAnimatedEffects enPushParticle = SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke;

        public bool bCantBePushed;

        public SoundSystem.CueWrapper cuePushLoop;

        public bool bLoopPushingSound;

        public string sSoundPath;

        /// <summary>
        /// Updates left before the looping push sound is stopped; 0 means no stop is pending.
        /// </summary>
        public int iLoopingSoundCloseCounter = 0;

        public bool bSpawnTwilightIndicatorsOnPush = false;

        /// <summary>
        /// Only player collisions count; the optional twilight effect plays even when the block
        /// cannot move.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            PlayerEntity playerEntity = xCollisionData.xOtherEntity as PlayerEntity;

            if (playerEntity != null)
            {
                if (this.bSpawnTwilightIndicatorsOnPush)
                {
                    // Spawns at the midpoint of block and player, shifted by -5 to 4 on each axis.
                    SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated((base.xTransform.v2Pos + playerEntity.xTransform.v2Pos) / 2f + new Vector2(-5 + CAS.RandomInVisual.Next(10), -5 + CAS.RandomInVisual.Next(10)), SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    sortedAnimated.xRenderComponent.fAlpha = 0.2f;
                    sortedAnimated.xRenderComponent.fScale = 1f;
                    // Taken out of normal rendering and drawn only as part of the twilight mask.
                    sortedAnimated.xRenderComponent.Unregister();
                    Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(sortedAnimated.xRenderComponent);
                }
                if (this.bCantBePushed)
                {
                    return;
                }
                if (this.iInTravel != 0)
                {
                    return;
                }
                // A push counts only when the player faces the contact side and the code is not
                // running on a client. Each such collision adds 2; with one collision per update
                // and the idle decay of 1, the X or Y total passes 40 after about 40 updates.
                if (Utility.ConvertV2DirectionToClosestAnimationDirection(xCollisionData.v2CollisionNormal) == playerEntity.byAnimationDirection && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.v2PushDir += Utility.AnimationDirectionToVector2(playerEntity.byAnimationDirection) * 2f;
                    this.CheckPushDir();
                }
            }
        }

        /// <summary>
        /// Starts a slide if the push vector passes the threshold and the destination is free, and
        /// passes the push on to blocking pushables.
        /// </summary>
        public void CheckPushDir()
        {
            if (this.iInTravel != 0)
            {
                return;
            }
            bool bPushed = false;
            float fPushThreshold = 40f;
            // Axes are tested X then Y, so when both pass the threshold the vertical direction
            // wins.
            if (this.v2PushDir.X < -fPushThreshold)
            {
                bPushed = true;
                this.v2TravelDir = new Vector2(-1f, 0f);
            }
            if (this.v2PushDir.X > fPushThreshold)
            {
                bPushed = true;
                this.v2TravelDir = new Vector2(1f, 0f);
            }
            if (this.v2PushDir.Y < -fPushThreshold)
            {
                bPushed = true;
                this.v2TravelDir = new Vector2(0f, -1f);
            }
            if (this.v2PushDir.Y > fPushThreshold)
            {
                bPushed = true;
                this.v2TravelDir = new Vector2(0f, 1f);
            }
            if (bPushed)
            {
                if (this.v2TravelDir.Y == 0f)
                {
                    this.v2TargetPos = this.xTransform.v2Pos + this.v2TravelDir * iPushLengthX;
                }
                else
                {
                    this.v2TargetPos = this.xTransform.v2Pos + this.v2TravelDir * iPushLengthY;
                }
                bool bBlocked = false;
                // Moves the movement collider to the target for a test against static colliders,
                // then puts it back, so nothing is actually moved yet.
                Vector2 v2Pos = this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos;
                this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos += this.v2TargetPos - this.xTransform.v2Pos;
                List<Collider> lxStaticHits = new List<Collider>();
                if (Program.game._CollisionMaster_CheckVsStatic(this.xCollisionComponent.xMovementCollider, lxStaticHits))
                {
                    bBlocked = true;
                }
                // A listed direction lets the block move even into static colliders.
                if (this.lbyAlwaysAllowPush.Contains(Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2TravelDir)))
                {
                    bBlocked = false;
                }
                this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos = v2Pos;
                // Each pushable hit at the destination, through its buffer collider on layer 20,
                // gets this push vector and tries to move first. This happens whether or not this
                // block itself moves, which lets a row of blocks shift together.
                for (int i = 0; i < lxStaticHits.Count; i++)
                {
                    if (lxStaticHits[i].xOwnerObject != null && lxStaticHits[i].xOwnerObject is GenericPushableThing)
                    {
                        GenericPushableThing genericPushableThing = lxStaticHits[i].xOwnerObject as GenericPushableThing;
                        if (!genericPushableThing.bCantBePushed)
                        {
                            genericPushableThing.v2PushDir = this.v2PushDir;
                            genericPushableThing.CheckPushDir();
                        }
                    }
                }
                if (!bBlocked)
                {
                    // An empty path plays no sound; a looping cue starts once and keeps going
                    // through back-to-back pushes because the close counter is cleared.
                    if (sSoundPath != "")
                    {
                        if (!bLoopPushingSound)
                        {
                            Program.game.xSoundSystem.PlayCue(sSoundPath, xTransform);
                        }
                        else
                        {
                            iLoopingSoundCloseCounter = 0;
                            if (cuePushLoop == null)
                            {
                                cuePushLoop = Program.game.xSoundSystem.PlayCue(sSoundPath, xTransform);
                            }
                        }
                    }

                    
                    // Direction codes sent to clients: (0,-1) is 0, (1,0) is 1, (0,1) is 2, (-1,0)
                    // is 3; OnNetworkInstruction maps them back the same way.
                    if (v2TravelDir == new Vector2(0,1))
                    {
                        SendNetworkInstruction(0f, 2);
                    }
                    else if (v2TravelDir == new Vector2(0, -1))
                    {
                        SendNetworkInstruction(0f, 0);
                    }
                    else if (v2TravelDir == new Vector2(1, 0))
                    {
                        SendNetworkInstruction(0f, 1);
                    }
                    else if (v2TravelDir == new Vector2(-1, 0))
                    {
                        SendNetworkInstruction(0f, 3);
                    }

                    this.iInTravel = 1;
                    // Most of the force is kept: 42 becomes 37.8, so a player still pushing passes
                    // 40 again shortly after arriving.
                    this.v2PushDir *= 0.9f;
                    // Offsets the buffer collider by the travel delta from the block's transform,
                    // so when the slide starts it sits on the destination.
                    this.colBufferCollider.xLocalTransform.v2Pos = this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos + this.v2TargetPos - this.xTransform.v2Pos;
                    return;
                }
                else
                {
                    // A blocked push keeps only half its force, e.g. 42 drops to 21, so the block
                    // does not try again on every update.
                    this.v2PushDir /= 2f;
                }
            }
        }
        public override void Setup()
        {
            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);
            // Layers 1, 20 and 21 include 20, so the destination test sees other blocks' buffer
            // colliders.
            this.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(new int[]
            {
                1,
                20,
                21
            });
            this.xCollisionComponent.xMovementCollider.bTriggerPushAnimation = true;
        }

        /// <summary>
        /// iYPushLength of -1 reuses the horizontal length; must run before any push, because
        /// CheckPushDir writes to colBufferCollider.
        /// </summary>
        public void SetInfo(int iPushLength, int iYPushLength = -1, string sPushSound = "", bool bLoopPushingSound = false)
        {
            this.bLoopPushingSound = bLoopPushingSound;
            this.sSoundPath = sPushSound;
            this.iPushLengthX = iPushLength;
            if (iYPushLength == -1)
            {
                this.iPushLengthY = this.iPushLengthX;
            }
            else
            {
                this.iPushLengthY = iYPushLength;
            }
            this.bInfoSet = true;
            // The buffer copies the movement collider's box size and offset, so the movement
            // collider is expected to be a BoxCollider.
            this.colBufferCollider = new BoxCollider(((object)this.xCollisionComponent.xMovementCollider as BoxCollider).iWidth, ((object)this.xCollisionComponent.xMovementCollider as BoxCollider).iHeight, 0f, this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos, this.xTransform, 0f, this);
            this.colBufferCollider.ibitLayers = Utility.CreateIntMask(new int[]
            {
                20
            });
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colBufferCollider);
        }

        /// <summary>
        /// 0 while idle and 1 while sliding toward v2TargetPos.
        /// </summary>
        public int iInTravel;

        public override void Update()
        {
            // Warns once in chat when SetInfo was never called, then sets the flag so the message
            // does not repeat.
            if (!this.bInfoSet)
            {
                this.bInfoSet = true;
                CAS.AddChatMessage("Pushable Thing Info Not Set In SpecialConditions!!");
            }
            // Started at 10 on arrival; if no new push clears it within 10 updates, the looping
            // sound stops.
            if(iLoopingSoundCloseCounter > 0)
            {
                iLoopingSoundCloseCounter--;
                if(iLoopingSoundCloseCounter == 0 && cuePushLoop != null)
                {
                    cuePushLoop.Stop();
                    cuePushLoop = null;
                }
            }
            // While idle, each nonzero axis moves 1 toward zero per update, so the force drains
            // when no one pushes.
            if (this.iInTravel == 0)
            {
                if (this.v2PushDir.X < 0f)
                {
                    this.v2PushDir = this.v2PushDir + new Vector2(1f, 0f);
                }
                else if (this.v2PushDir.X > 0f)
                {
                    this.v2PushDir = this.v2PushDir - new Vector2(1f, 0f);
                }
                if (this.v2PushDir.Y < 0f)
                {
                    this.v2PushDir = this.v2PushDir + new Vector2(0f, 1f);
                }
                else if (this.v2PushDir.Y > 0f)
                {
                    this.v2PushDir = this.v2PushDir - new Vector2(0f, 1f);
                }
            }
            else if (this.iInTravel == 1)
            {
                // At 0.5 units per update, a 32-unit push length takes 64 updates.
                float fSpeed = 0.5f;
                this.xTransform.v2Pos += this.v2TravelDir * fSpeed;

                // Dust spawns each update on the trailing side of the block: moving left (X < 0)
                // places it at +14 X, behind the motion.
                if (enPushParticle == SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke)
                {
                    // Object types with numeric values 285 through 289 use a taller spawn band
                    // than the default below.
                    if ((ushort)enType >= 285 && (ushort)enType <= 289)
                    {
                        if (v2TravelDir.X < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(14, -8 + CAS.RandomInVisual.Next(30 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.X > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14, -8 + CAS.RandomInVisual.Next(30 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }

                        if (v2TravelDir.Y < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), 19), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.Y > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), -10), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                    } else if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_PushableBeerKeg)
                    {
                        if (v2TravelDir.X < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(10, -8 + CAS.RandomInVisual.Next(22 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.X > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-10, -8 + CAS.RandomInVisual.Next(22 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }

                        if (v2TravelDir.Y < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), 19), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.Y > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), -10), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                    }
                    else
                    {
                        if (v2TravelDir.X < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(14, -10 + CAS.RandomInVisual.Next(20 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.X > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14, -10 + CAS.RandomInVisual.Next(20 ) ), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }

                        if (v2TravelDir.Y < 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), 6), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                        else if (v2TravelDir.Y > 0f)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), -10), enPushParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        }
                    }
                    
                }
                else if (enPushParticle == SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamC)
                {
                    SortedAnimated.SortedAnimatedEffects particleEffect = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamA;
                    int choice = (CAS.RandomInVisual.Next(5));
                    // Overwrites the default above with one of five consecutive effect values
                    // starting at 3301, picked at random.
                    particleEffect = (SortedAnimated.SortedAnimatedEffects)(3301 + choice);

                    if (v2TravelDir.X < 0f)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(13, -4 + CAS.RandomInVisual.Next(28)), particleEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    }
                    else if (v2TravelDir.X > 0f)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-16, -4 + CAS.RandomInVisual.Next(28)), particleEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    }

                    if (v2TravelDir.Y < 0f)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), 22), particleEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    }
                    else if (v2TravelDir.Y > 0f)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(28), -10), particleEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    }
                }
                // Within one step of the target the block snaps onto it, so rounding never leaves
                // it short.
                if (Vector2.Distance(this.xTransform.v2Pos, this.v2TargetPos) < fSpeed)
                {
                    if(cuePushLoop != null)
                    {
                        iLoopingSoundCloseCounter = 10;
                    }
                    this.xTransform.v2Pos = this.v2TargetPos;
                    this.iInTravel = 0;
                    // Puts the buffer collider back on the block so it only covers the resting
                    // spot.
                    this.colBufferCollider.xLocalTransform.v2Pos = this.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos;
                    return;
                }

            }
            // Clients drift toward the server position at 1 unit per update while idle, and snap
            // when closer than 1. While sliding they follow their own copy of the slide.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                float fSpeed = 1f;
                if (this.iInTravel == 0)
                {
                    if (Vector2.Distance(this.xTransform.v2Pos, this.xTransform.v2ServerPos) < fSpeed)
                    {
                        this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                        return;
                    }
                    Vector2 v2Direction = Utility.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);
                    this.xTransform.v2Pos += v2Direction * fSpeed;
                    return;
                }
            }
            else
            {
                // Host and server record the local position as the one clients should match.
                this.xTransform.v2ServerPos = this.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// Clients start the same slide from a direction code, using the push lengths set locally
        /// by SetInfo.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0f)
            {
                if (this.sSoundPath != "")
                {
                    if (!bLoopPushingSound)
                    {
                        Program.game.xSoundSystem.PlayCue(sSoundPath, xTransform);
                    }
                    else
                    {
                        iLoopingSoundCloseCounter = 0;
                        if (cuePushLoop == null)
                        {
                            cuePushLoop = Program.game.xSoundSystem.PlayCue(sSoundPath, xTransform);
                        }
                    }
                }

                if (p_af[1] == 0f)
                {
                    this.v2TravelDir = new Vector2(0f, -1f);
                }
                else if (p_af[1] == 1f)
                {
                    this.v2TravelDir = new Vector2(1f, 0f);
                }
                else if (p_af[1] == 2f)
                {
                    this.v2TravelDir = new Vector2(0f, 1f);
                }
                else if (p_af[1] == 3f)
                {
                    this.v2TravelDir = new Vector2(-1f, 0f);
                }
                // Horizontal moves use iPushLengthX and vertical moves use iPushLengthY, the same
                // as in CheckPushDir.
                if (this.v2TravelDir.X != 0f)
                {
                    this.v2TargetPos = this.xTransform.v2Pos + this.v2TravelDir * iPushLengthX;
                }
                else
                {
                    this.v2TargetPos = this.xTransform.v2Pos + this.v2TravelDir * iPushLengthY;
                }
                this.iInTravel = 1;
            }
        }
    }
}
