/*
 * Runs a spell-casting ghost-ship enemy as a state machine counted in frames. OnUpdate advances
 * iCounter every frame. On a non-client instance, at frame 80 of Chillin it fires the spell held
 * in iNextSpell and moves into Channeling for iFinishCastAt frames. Spell 0 queues a row of
 * ghost-skull spells above the home rectangle, spell 1 channels a projectile at another enemy, and
 * spell 2 throws an idle telekinetic object toward a player. The releases happen in
 * OnAnimationCallback when the cast animations signal, and DecideNextSpell then picks the
 * following spell. Non-client instances send their decisions to clients as numbered instructions
 * that InstructionsFromServer replays, and Render draws dotted tethers for the buffs held in
 * xChanneledBuff and lxActiveBuffs.
 */
namespace Behaviours;

using global::System;
using global::System.Collections.Generic;
using global::System.IO;
using global::Microsoft.Xna.Framework;
using global::Microsoft.Xna.Framework.Graphics;
using global::SoG;
using global::Watchers;

/// <summary>
/// Each instance is bound to one Enemy through xOwner. Most fields below are per-frame counters, or
/// handles to effects that the methods create, reposition and flag for destruction.
/// </summary>
public class WizardAI : EnemyBehaviour
{
    /// <summary>
    /// Describes a buff drawn as a tether from the wizard to xTarget. OnUpdate advances iCounter
    /// once per frame, and RenderBuffIcon compares it with iCastAt to show channel progress.
    /// </summary>
    public class Buff
    {
        /// <summary>
        /// For enemy targets, RenderBuffIcon only tells EnemyElite apart from the other kinds, to
        /// pick its icon.
        /// </summary>
        public enum BuffType
        {
            PlayerDeath,
            EnemyElite,
            EnemyHeal,
            PlayerSlow,
            EnemyHaste,
            EnemyDoublePower,
            EnemyDefenseUp,
            EnemyShield
        }

        /// <summary>
        /// Either a PlayerEntity or an Enemy. RenderBuffIcon casts any target that is not a player
        /// to Enemy, so no other actor type may be stored here.
        /// </summary>
        public WorldActor xTarget;

        public BuffType enBuffType;

        /// <summary>
        /// Frames elapsed for this buff, incremented in OnUpdate while the buff is channeled or
        /// active.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Frame at which the channel completes. RenderBuffIcon divides iCounter by this value, so
        /// zero gives an infinite ratio, or NaN when iCounter is also zero.
        /// </summary>
        public int iCastAt;
    }

    /// <summary>
    /// OnUpdate acts on Chillin, Channeling and Spawning. SendAction writes the numeric value of
    /// the action as an int, so reordering the members changes what clients decode.
    /// </summary>
    public enum Action
    {
        Chillin,
        Walkin,
        NormalAttack,
        TakingDamage,
        Channeling,
        ChannelingFinished,
        Spawning_OLD,
        Spawning
    }

    /// <summary>Indicates whether or not to start with the elite making projectile. Reset to false afterwards.</summary>
    public bool bStartWithEliteProjectile;

    /// <summary>
    /// Drift impulse applied by OnUpdate and multiplied by 0.91 each frame until its length drops
    /// below 0.1. While it is non-zero it replaces the idle sway.
    /// </summary>
    private Vector2 v2RandMoveDir = Vector2.Zero;

    /// <summary>
    /// Frame counter for the current action. Most transitions reset it to 0. After a spell release
    /// it is set to -180 (-90 for elites), so the frame-80 check in Chillin comes 260 or 170 frames
    /// later.
    /// </summary>
    public int iCounter;

    /// <summary>
    /// Set once by Kill. It makes a second Kill return at once and stops OnUpdate right after the
    /// counter step.
    /// </summary>
    private bool bGonnaDie;

    /// <summary>
    /// ChangeAction clears it. The value "Wait" makes OnUpdate return early until iCounter is no
    /// longer negative.
    /// </summary>
    public string sSubAction = "";

    private int iCurrentSpeed;

    /// <summary>
    /// Drawn by Render every frame, each with its own iCounter ticking in OnUpdate.
    /// </summary>
    public List<Buff> lxActiveBuffs = new List<Buff>();

    /// <summary>
    /// Frame count that drives the sine and cosine of the idle sway in OnUpdate.
    /// </summary>
    public int iSubtleMovementCounter;

    /// <summary>
    /// HP fraction recorded each time DecideNextSpell runs.
    /// </summary>
    public float fLastBreak = 1f;

    /// <summary>
    /// Incremented at every frame-80 check. Its parity steers DecideNextSpell: an odd count
    /// considers telekinesis first, an even count picks 0 or 1 at random.
    /// </summary>
    public int iActionsDone;

    private Vector2 v2TargetOst = Vector2.Zero;

    public Action enCurrentAction;

    /// <summary>
    /// Frames before spell 1 may be chosen again. OnUpdate lowers it only while it is positive, and
    /// a spell 1 release sets it to 800 minus 120 per difficulty level, minus 200 for elites.
    /// DecideNextSpell treats any value of zero or below as ready.
    /// </summary>
    public int iEliteMakingCooldown;

    /// <summary>
    /// Target points for skull spells still to be spawned. OnUpdate spawns one per frame from the
    /// front of the list and removes it.
    /// </summary>
    public List<Vector2> lv2GhostSummonsRemaining = new List<Vector2>();

    /// <summary>
    /// Looping charge sound. It is stopped and cleared before a new one starts, when a spell is
    /// released, on cancel and in Kill.
    /// </summary>
    public SoundSystem.CueWrapper cueChargeLoop;

    /// <summary>
    /// Set to 90 when a skull wave is released and lowered once per frame. Skulls spawned later get
    /// shorter arrival times from it.
    /// </summary>
    public int iGhostSummonHelpCountdown;

    /// <summary>
    /// Lets only the first skull of a wave play its sound.
    /// </summary>
    public bool bGhostSummonDesignatedSound;

    /// <summary>
    /// ID given to the next spell instance. The host takes it from ISpellInstance.iIDPool and sends
    /// it to clients, so both sides create their spells under the same IDs.
    /// </summary>
    public ushort iNextSpellID;

    /// <summary>
    /// Clients seed it with the host's value through instruction 2, so both sides draw the same
    /// sequence of skull directions.
    /// </summary>
    public Random randGhostSummon;

    /// <summary>
    /// Spell being channeled: 0 spawns skulls, 1 fires the elite projectile, 2 throws a telekinetic
    /// object. It also picks the color of the explosion on release.
    /// </summary>
    public int iCurrentSpell;

    /// <summary>
    /// Enemy that spell 1 aims at. DecideNextSpell sets it on the host and instruction 4 sets it on
    /// clients. Channeling spell 1 reads its HP every frame, so it must be set by then.
    /// </summary>
    public WorldActor xTargetOfSpell;

    /// <summary>
    /// Channel length in frames. The base is 120, 180 or 60 for spells 0, 1 and 2, shortened by
    /// difficulty and halved for elites.
    /// </summary>
    public int iFinishCastAt;

    /// <summary>
    /// Spell to fire at the next frame-80 check. It becomes -1 once taken, and it also chooses the
    /// color of the idle hand effect.
    /// </summary>
    public int iNextSpell;

    /// <summary>
    /// Side skull overlay spawned every 60 frames while spell 0 charges.
    /// </summary>
    public SortedAnimated xExtraSkullSummonEffectSide;

    /// <summary>
    /// Front skull overlay spawned 28 frames after each side overlay while spell 0 charges.
    /// </summary>
    public SortedAnimated xExtraSkullSummonEffectFront;

    /// <summary>
    /// Separate head sprite. It starts transparent, and OnUpdate places it from dilv2HatOffsets and
    /// turns it to the owner's facing direction.
    /// </summary>
    public SortedAnimated xHead;

    /// <summary>
    /// Buff being channeled. It is drawn first, and its points grow and flash as its counter nears
    /// iCastAt.
    /// </summary>
    public Buff xChanneledBuff;

    public float FBuffChannelProgress;

    /// <summary>
    /// Colored channel overlay made by CreateChannelEffect. Its animation moves to 2 at half cast
    /// and to 4 when the cast ends.
    /// </summary>
    public SortedAnimated xChannelEffect;

    /// <summary>
    /// Hand glow colored by iNextSpell. Animation signal 1 rebuilds it, and each spell start hides
    /// it by setting its alpha to 0.
    /// </summary>
    public SortedAnimated xIdleHandEffect;

    private List<int> liIdleGupp = new List<int> { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 };

    /// <summary>
    /// Shadow that OnUpdate keeps at the owner's alpha and narrows as the sprite rises.
    /// </summary>
    public StaticRenderComponent xShadow;

    /// <summary>
    /// Circle shown while the wizard rises in the Spawning state. It stays until signal 6 or
    /// instruction 8 scales it out.
    /// </summary>
    public SortedAnimated xSpawnCircle;

    /// <summary>
    /// Head offsets keyed by the owner's animation ID, one per rendered frame. OnUpdate indexes
    /// each list by the current frame, so every list must be at least as long as its animation.
    /// </summary>
    public Dictionary<ushort, List<Vector2>> dilv2HatOffsets = new Dictionary<ushort, List<Vector2>>();

    /// <summary>
    /// Calls Render above the sorted layer. Kill unregisters it.
    /// </summary>
    public DelegateRenderComponent rcTetherRender;

    /// <summary>
    /// Client handshake for the home rectangle. A negative value counts up toward a request, and 1
    /// means instruction 3 has arrived. With a delay of 6 frames the client requests, waits 6
    /// frames and asks again until the answer comes. A delay of 0 leaves the value at 0, which
    /// sends no further requests.
    /// </summary>
    public short iClientHasReceivedHomeRec = -1;

    /// <summary>
    /// In RogueLike mode the aggro distance is 1000 from the start rather than only after
    /// MakeAgressive.
    /// </summary>
    public WizardAI(Enemy xEnemy)
    {
        xOwner = xEnemy;
        if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
        {
            fAggroDistance = 1000f;
        }
    }

    public override void OnTwilightShift(bool bIntoTwilight)
    {
    }
    /// <summary>
    /// Stops the hand and channel overlays by setting their animation time warp to zero, on top of
    /// the base stasis handling. OnStasisExit puts it back to 1.
    /// </summary>
    public override void OnStasisEnter()
    {
        base.OnStasisEnter();

        if (xIdleHandEffect != null)
        {
            xIdleHandEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0f;
        }
        if (xChannelEffect != null)
        {
            xChannelEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0f;
        }
    }
    public override void OnStasisExit()
    {
        base.OnStasisExit();

        if (xIdleHandEffect != null)
        {
            xIdleHandEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1f;
        }
        if (xChannelEffect != null)
        {
            xChannelEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1f;
        }
    }

    /// <summary>
    /// Adds each overlay only while its alpha is above zero, so a hidden hand effect or channel
    /// effect is left out.
    /// </summary>
    public override List<RenderComponent> GetAttachedRendercomponents()
    {
        List<RenderComponent> list = new List<RenderComponent>();

        if (xChannelEffect != null && xChannelEffect.xRenderComponent.fAlpha > 0f)
        {
            list.Add(xChannelEffect.xRenderComponent);
        }
        if (xIdleHandEffect != null && xIdleHandEffect.xRenderComponent.fAlpha > 0f)
        {
            list.Add(xIdleHandEffect.xRenderComponent);
        }

        return list;
    }

    /// <summary>
    /// A first value of exactly 0 makes the wizard rise from a spawn circle. It stays without
    /// colliders and untargetable until animation signal 6 restores them. An empty array or any
    /// other first value skips all of this.
    /// </summary>
    public override void SpecialConditionsOnSpawn(float[] afValues)
    {
        if (afValues.Length > 0 && afValues[0] == 0f)
        {
            enCurrentAction = Action.Spawning;
            iCounter = 0;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xBaseStats.bUntargetable = true;


            // Two-stage circle. Animation 0 plays the spawn sound at frame 5 and then starts
            // animation 1. Animation 1 jumps to frame 25 and restarts itself at its end, so it
            // keeps looping until the circle is scaled out.
            Dictionary<ushort, Animation> dix = new Dictionary<ushort, Animation>()
            {
                { 0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                    new Vector2(13, 6), 4, 24, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Skeleton_SpawnFromPortal", 0f)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)))},
                { 1, new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                    new Vector2(13, 6), 4, 42, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)))},
            };
            // The loaded texture becomes the twilight texture of both stages, and their normal
            // texture is replaced by RenderMaster.txNullTex_ForceRender.
            dix[0].txTwilightTexture = dix[0].txTexture;
            dix[1].txTwilightTexture = dix[1].txTexture;
            dix[0].txTexture = dix[1].txTexture = RenderMaster.txNullTex_ForceRender;
            xSpawnCircle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dix));
            // Kept after its animation ends. A ScaleOutRenderComponent watcher removes it later,
            // started from signal 6 or instruction 8.
            xSpawnCircle.bDestroyAtEnd = false;
            xSpawnCircle.xRenderComponent.v2OffsetRenderPos.Y = 3;
            xSpawnCircle.xRenderComponent.fVirtualHeight = -20;

            // Animation 202 runs during the rise. OnUpdate switches to 200 at frame 72, and signal
            // 6 switches to 201.
            xOwner.xRenderComponent.SwitchAnimation(202);
        }
    }

    /// <summary>
    /// Registers the owner with twilight control, moves its colliders to layer 11 while its
    /// movement collider keeps the old layers, and builds the shadow, the tether renderer and the
    /// head sprite.
    /// </summary>
    public override void OnCreation()
    {
        Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(xOwner);

        // The previous layer mask must be read before ChangeColliderLayer, so that it can be given
        // back to the movement collider alone.
        int ibitPreviousLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
        xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(11));
        xOwner.xCollisionComponent.xMovementCollider.ibitLayers = ibitPreviousLayer;
        // Ghost movement colliders, so the wizard does not collide while moving.
        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

        xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
        Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
        xShadow.xTransform = xOwner.xTransform;
        xShadow.v2Offset = new Vector2(8, 3);

        // Render is drawn through this delegate, so the buff tethers appear above sorted sprites.
        rcTetherRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
        Program.game.xRenderMaster.RegisterAboveSorted(rcTetherRender);



        // Head animations keyed by facing direction: 0 up, 1 right, 2 down, and 3 uses the right
        // texture flipped horizontally. OnUpdate picks one with byAnimationDirection.
        Dictionary<ushort, Animation> dixHeadAnimations = new Dictionary<ushort, Animation>()
        {
            { 0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Up"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true) },
            { 1, new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true) },
            { 2, new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Down"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true) },
            { 3, new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true)
                {
                    enSpriteEffect = SpriteEffects.FlipHorizontally
                } },
        };
        xHead = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dixHeadAnimations));
        xHead.bDestroyAtEnd = false;
        xHead.xRenderComponent.AsAnimated().SwitchAnimation(2);
        // Hidden at first. The shown code only moves it, so it stays invisible until something
        // else raises its alpha.
        xHead.xRenderComponent.fAlpha = 0f;

        // Directional hat offset.
        dilv2HatOffsets[2] = new List<Vector2>() {
            new Vector2(21,21), new Vector2(21,21), new Vector2(21,21), new Vector2(21,21),
            new Vector2(21,21), new Vector2(21,21), new Vector2(21,21), new Vector2(21,21),
            new Vector2(21,21), new Vector2(21,21), new Vector2(21,21), new Vector2(21,21),
            new Vector2(21,21), new Vector2(21,21), new Vector2(21,21), new Vector2(21,21),
            new Vector2(21,21), new Vector2(21,21), };
        // Animations 4, 5 and 6 share one list of 56 offsets, so changing one entry changes all
        // three.
        dilv2HatOffsets[4] = dilv2HatOffsets[5] = dilv2HatOffsets[6] = new List<Vector2>() { new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16),
            new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), new Vector2(22, 16), };

        // Keeps Spawning when SpecialConditionsOnSpawn has already set it. Otherwise the wizard
        // starts in Spawning_OLD with animation 100.
        if (enCurrentAction != Action.Spawning)
        {
            enCurrentAction = Action.Spawning_OLD;
            xOwner.xRenderComponent.SwitchAnimation(100);
        }
    }

    /// <summary>
    /// Widens aggro to 1000, the same value the constructor uses in RogueLike mode.
    /// </summary>
    public override void MakeAgressive()
    {
        fAggroDistance = 1000f;
    }

    /// <summary>
    /// Only non-clients handle death. They run Kill locally and send instruction 0 so that clients
    /// run Kill too.
    /// </summary>
    public override void OnDeathOverride(AttackPhase xKillingAP)
    {
        if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
        {
            Vector2 v2 = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
            float num = xKillingAP.xStats.fDamageModifier;
            if (num > 1.5f)
            {
                num = 1.5f;
            }
            v2 *= num;
            Kill();
            SendClientInstruction(0);
        }
    }

    /// <summary>
    /// Tears the wizard down once, guarded by bGonnaDie. It turns off combat colliders, cancels the
    /// attack phase, stops animation and position sync with the server, spawns a poof, and flags
    /// the head, hand and channel effects and the owner for destruction.
    /// </summary>
    public void Kill()
    {
        if (bGonnaDie)
        {
            return;
        }
        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
        xOwner.xAttackPhase.CancelPhase();
        // With both sync flags off, server animation and position data no longer drive the dying
        // enemy.
        xOwner.bSyncAnimationWithServer = false;
        xOwner.bSyncNetworkPosition = false;
        bGonnaDie = true;
        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectG_ThornWorm, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        xShadow.Unregister();
        if (xIdleHandEffect != null)
        {
            xIdleHandEffect.bToBeDestroyed = true;
        }
        if (xHead != null)
        {
            xHead.bToBeDestroyed = true;
        }
        if (xChannelEffect != null)
        {
            xChannelEffect.bToBeDestroyed = true;
        }
        if (cueChargeLoop != null)
        {
            cueChargeLoop.Stop();
            cueChargeLoop = null;
        }
        xOwner.bToBeDestroyed = true;
        // Unregisters the tether renderer so no buff lines are drawn for a destroyed wizard.
        rcTetherRender.Unregister();
    }

    /// <summary>
    /// Draws the channeled buff first and then each active buff in list order.
    /// </summary>
    public void Render(SpriteBatch spriteBatch)
    {
        // Interface
        if (xChanneledBuff != null)
        {
            RenderBuffIcon(spriteBatch, xChanneledBuff);
        }

        // Active
        for (int i = 0; i < lxActiveBuffs.Count; i++)
        {
            RenderBuffIcon(spriteBatch, lxActiveBuffs[i]);
        }
    }
    /// <summary>
    /// Draws a flickering dotted line from 17 pixels above the wizard to the buff target, with an
    /// icon at its end. Each frame brings new random alpha and scale for every point.
    /// </summary>
    public void RenderBuffIcon(SpriteBatch spriteBatch, Buff xBuff)
    {
        Texture2D txRender = RenderMaster.txNullTex;
        float fAlphaDrift = 1;
        Vector2 v2EndPoint = Vector2.Zero;
        Vector2 v2StartPoint = Vector2.Zero;

        // For players the icon sits 40 pixels above them and is dimmed to 0.3 alpha unless they
        // are in twilight mode.
        if (xBuff.xTarget is PlayerEntity)
        {
            txRender = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Bufftimers/berserkmode_active");
            v2EndPoint = xBuff.xTarget.xTransform.v2Pos - CAS.Camera.v2TopLeft + new Vector2(-1, -40);
            v2StartPoint = xOwner.xTransform.v2Pos + new Vector2(0, -17);

            if (!(xBuff.xTarget as PlayerEntity).bInTwilightMode)
            {
                fAlphaDrift = 0.3f;
            }
        }
        else
        {
            // For enemies the icon sits 8 pixels above the point where damage numbers appear.
            // Elite buffs get the damage-up icon, and every other type gets the gold potion icon.
            v2EndPoint = ((Enemy)xBuff.xTarget).v2DamageNumberPos + new Vector2(0, -8) - CAS.Camera.v2TopLeft;
            v2StartPoint = xOwner.xTransform.v2Pos + new Vector2(0, -17);

            if (xBuff.enBuffType == Buff.BuffType.EnemyElite)
            {
                txRender = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Bufftimers/dmgup");
            }
            else
            {
                txRender = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_gold");
            }
        }

        // If the list comes back empty, nothing is drawn, not even the icon.
        List<Vector2> li_v2Points = Utility.BresenhamLine((int)v2StartPoint.X, (int)v2StartPoint.Y, (int)v2EndPoint.X, (int)v2EndPoint.Y);

        // iCounter rises every frame, so this offset and the modulo-3 test below make the dim
        // points crawl along the line.
        int iDisplacement = iCounter % 4;

        if (li_v2Points.Count >= 1)
        {
            for (int i = 0; i < li_v2Points.Count; i++)
            {
                Color C = Color.PaleVioletRed;

                float fPointAlpha = (float)CAS.RandomInVisual.NextDouble();
                // Alpha is random, halved on every third point, and quartered on every fourth
                // point that was not halved. With iCounter 5, points where i%3 is 2 are halved,
                // and points where i%4 is 1 are otherwise quartered.
                if (iCounter % 3 == i % 3)
                {
                    fPointAlpha *= 0.5f;
                }
                else if (iDisplacement == i % 4)
                {
                    fPointAlpha *= 0.25f;
                }

                Vector2 v2PointScale = new Vector2(1, 1);
                // One point in five is drawn at double size.
                if (CAS.RandomInVisual.Next(5) == 0)
                {
                    v2PointScale *= 2;
                }

                // Only the buff being channeled grows with progress p. At p = 0.5 the doubling
                // happens half the time, and the 1.5 step always happens, since NextDouble minus
                // 0.5 is then always below 0.5.
                if (xChanneledBuff == xBuff)
                {
                    float percent = xBuff.iCounter / (float)xBuff.iCastAt;
                    if (CAS.RandomInVisual.NextDouble() < percent)
                    {
                        v2PointScale *= 2;
                    }
                    if (CAS.RandomInVisual.NextDouble() - 0.5f < percent)
                    {
                        v2PointScale *= 1.5f;
                    }

                    // In the last 40 frames before iCastAt, points turn white in alternating
                    // blocks of 4 frames. With 34 frames left, 34%8 is 2, so they are white; with
                    // 38 left, 38%8 is 6, so they are not.
                    if (xBuff.iCastAt < xBuff.iCounter + 40)
                    {
                        int iFlash = xBuff.iCastAt - xBuff.iCounter;
                        if (iFlash % 8 < 4)
                        {
                            C = Color.White;
                        }
                    }
                }

                // Each point is a tinted pixel drawn at 70 percent of its computed alpha.
                spriteBatch.Draw(RenderMaster.txNoTex, li_v2Points[i] - Program.game.xCamera.v2TopLeft, null, C * fPointAlpha * 0.7f, 0, new Vector2(0.5f, 0.5f), v2PointScale, SpriteEffects.None, 0);
            }
            // The icon is drawn only when the line has at least one point, at v2EndPoint and
            // scaled by fAlphaDrift.
            spriteBatch.Draw(txRender, v2EndPoint, null, Color.White * fAlphaDrift, 0, Utility.PointToVector2(txRender), 1f, SpriteEffects.None, 0);
        }
    }


    /// <summary>Set the new action and clear subaction.</summary>
    private void ChangeAction(Action enChangeTo)
    {
        enCurrentAction = enChangeTo;
        sSubAction = "";
    }

    /// <summary>
    /// Only the server sends. It writes the operation byte 1, the action as an int, the subaction
    /// string and the reset flag, in the order that OnAdvancedNetworkMessage reads them.
    /// </summary>
    private void SendAction(bool bResetCounter)
    {
        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
        {
            OutMessage msg = CreateMessage(false);
            msg.Write((byte)1);
            msg.Write((int)enCurrentAction);
            msg.Write(sSubAction);
            msg.Write(bResetCounter);
            SendMessage(msg);
        }
    }

    /// <summary>
    /// Shortens the remaining elite cooldown by 600 frames. This can make it negative, which
    /// DecideNextSpell treats as ready.
    /// </summary>
    public void EliteProjectileCancelled()
    {
        iEliteMakingCooldown -= 600;
    }

    /// <summary>
    /// Launches the elite projectile under ID iNextSpellID. It starts at a right angle to the line
    /// toward xEnemy, and the target ID's parity picks the side. A direction of (1,0) becomes
    /// (0,-1) for even IDs and (0,1) for odd IDs.
    /// </summary>
    public void FireEliteProjectile(Enemy xEnemy)
    {
        float iVelocity = 5;
        Vector2 v2Start = new Vector2(0, -2);
        _EnemySpells_EliteProjectile instance = (_EnemySpells_EliteProjectile)Program.GetTheGame()._EntityMaster_AddSpellInstance(iNextSpellID, SpellCodex.SpellTypes.EliteProjectile, xOwner, xOwner.xTransform.v2Pos + v2Start, false, iVelocity);
        instance.bAutoDestructInNetwork = false;
        Vector2 v2Dir = Vector2.Normalize(xEnemy.xTransform.v2Pos - xOwner.xTransform.v2Pos);
        if (xEnemy.iID % 2 == 0)
        {
            instance.v2Direction = new Vector2(v2Dir.Y, -v2Dir.X);
        }
        else
        {
            instance.v2Direction = new Vector2(-v2Dir.Y, v2Dir.X);
        }
        instance.xTargetActor = xEnemy;
        instance.xSpellOwner = xOwner;
        instance.fVelocity = iVelocity;
        Program.game.xSoundSystem.PlayCue("SkeletonWizard_BallLaunch", instance.xTransform);
        // Adds the owner's virtual height plus 40 to the projectile's own height.
        instance.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight + 40;
        instance.xRenderComponent.SwitchAnimation(0);
    }

    /// <summary>
    /// Builds the channel overlay in the spell's color (0 red, 1 yellow, any other value teal) and
    /// starts a new charge loop, stopping any old one first.
    /// </summary>
    public void CreateChannelEffect(int iSpell)
    {
        string suffix = "Teal";
        if (iSpell == 0)
        {
            suffix = "Red";
        }
        else if (iSpell == 1)
        {
            suffix = "Yellow";
        }

        // Animation 0 plays into 1, which loops from frame 12. Animation 2, started at half cast,
        // plays into 3, which loops from frame 20. Animation 4, started at cast end, jumps to
        // frame 26 and clamps.
        Dictionary<ushort, Animation> dixAnimations = new Dictionary<ushort, Animation>()
        {
            { 0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/RealWorld/Down"+suffix), new Vector2(28, 49), 4, 11, 56, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) ) },
            { 1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/RealWorld/Down"+suffix), new Vector2(28, 49), 4, 17, 56, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)),
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) ) },
            { 2, new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/RealWorld/Down"+suffix), new Vector2(28, 49), 4, 19, 56, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)),
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) ) },
            { 3, new Animation(3, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/RealWorld/Down"+suffix), new Vector2(28, 49), 4, 25, 56, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20)),
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) ) },
            { 4, new Animation(4, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/RealWorld/Down"+suffix), new Vector2(28, 49), 4, 29, 56, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 26)) ) },
        };

        // Every stage gets the force-render null texture as its twilight texture.
        foreach (Animation xAnim in dixAnimations.Values)
        {
            xAnim.txTwilightTexture = RenderMaster.txNullTex_ForceRender;
        }


        xChannelEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dixAnimations));
        // One unit below the owner's virtual height. Sharing the owner's transform keeps it on the
        // wizard as it moves.
        xChannelEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
        xChannelEffect.xRenderComponent.xTransform = xOwner.xTransform;

        if (cueChargeLoop != null)
        {
            cueChargeLoop.Stop();
            cueChargeLoop = null;
        }
        cueChargeLoop = CAS.SoundSystem.PlayCue("PostBattle_PriestBeamLoop", xOwner.xTransform);
    }

    /// <summary>
    /// Picks the next spell on non-clients only and sends it to clients as instruction 7. Spell 1
    /// needs another valid enemy and an expired cooldown, and spell 2 needs more idle telekinetic
    /// objects than other wizards have claimed.
    /// </summary>
    public void DecideNextSpell()
    {
        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
        {
            return;
        }

        // Get other enemies in the home area
        List<Enemy> lxPriests = Program.game.GetEnemiesInsideRectangle(recHomeRectangle);
        // The HP fraction is recorded before any choice is made.
        fLastBreak = xOwner.xBaseStats.HPAsPercentage;
        // Removes the wizard itself, elites and the rolling exploding eye type. The i-- after
        // RemoveAt stops the loop from skipping the entry that moves into slot i.
        for (int i = 0; i < lxPriests.Count; i++)
        {
            if (lxPriests[i] == xOwner || lxPriests[i].xBehaviour.bIsElite || lxPriests[i].enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
            {
                lxPriests.RemoveAt(i--);
            }
        }

        // Telekinesis is the default. Only the odd-count branch below can keep it.
        int iNext = 2;
        // Odd counts consider telekinesis before anything else.
        if (iActionsDone % 2 == 1)
        {
            // Find out if there is any open spots for telekinesis actions
            List<TelekineticThing> lxPossibleTelekinesisTarget = new List<TelekineticThing>();
            // Collects idle objects, those with iState 0, that lie inside the home rectangle.
            foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (xDyn is TelekineticThing && recHomeRectangle.Contains(Utility.Vector2ToPoint(xDyn.xTransform.v2Pos)))
                {
                    TelekineticThing xTDyn = xDyn as TelekineticThing;
                    if (xTDyn.iState == 0)
                    {
                        lxPossibleTelekinesisTarget.Add(xTDyn);
                    }
                }
            }
            int iLockedOnto = 0;
            // Each other wizard whose next or current spell is 2 claims one object. With 2 idle
            // objects and 2 such wizards, telekinesis is skipped.
            List<Enemy> lxWizards = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_Wizard, true);
            lxWizards.Remove(xOwner);
            foreach (Enemy xEnemy in lxWizards)
            {
                if ((xEnemy.xBehaviour as WizardAI).iNextSpell == 2 || (xEnemy.xBehaviour as WizardAI).iCurrentSpell == 2)
                {
                    iLockedOnto++;
                }
            }

            if (lxPossibleTelekinesisTarget.Count <= iLockedOnto)
            {
                // Making the count even lets the random pick below run on this call.
                iActionsDone++;
            }
            else
            {
                iNextSpell = iNext;
            }
        }

        // On even counts the pick is a random 0 or 1.
        if (iActionsDone % 2 == 0)
        {
            iNext = CAS.RandomInLogic.Next(2); // 0 or 1.
        }

        // Spell 1 falls back to 0 when no candidate enemy exists or the cooldown is still running.
        // Spell 2 is not affected.
        if (lxPriests.Count == 0 || iEliteMakingCooldown > 0)
        {
            if (iNext == 1)
            {
                iNext = 0;
            }
        }

        // The one-time elite start overrides any pick, even telekinesis and the cooldown, but only
        // when a candidate exists.
        if (bStartWithEliteProjectile && lxPriests.Count > 0)
        {
            iNext = 1;
            bStartWithEliteProjectile = false;
        }

        // The list is never empty here, because every path that leaves iNext at 1 requires a
        // candidate.
        if (iNext == 1)
        {
            // Locked onto a target.
            Enemy xTargetOfSpell = lxPriests[CAS.RandomInLogic.Next(lxPriests.Count)];
            this.xTargetOfSpell = xTargetOfSpell;
        }
        iNextSpell = iNext;
        // Clients use instruction 7 to recolor their hand effect.
        SendClientInstruction(7, iNextSpell);
    }

    /// <summary>
    /// Spawns a hit spark at the point of impact unless the hit was shielded or effects are turned
    /// off.
    /// </summary>
    public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
    {
        if (xAtColData.bShielded || !Program.game.bEffectsOn)
        {
            return;
        }
        IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
        // The spark follows the transform of the owner of the hit stats and sits 10 pixels above
        // it.
        xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
        xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
    }

    public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
    {
        base.OnHitByAttack(xAtColData, xAtPhase);

        // Being hit widens aggro to at least 500, keeping a 1000 that MakeAgressive had set.
        fAggroDistance = Math.Max(fAggroDistance, 500f);
    }

    /// <summary>
    /// Operation 0 sets the locked target and falls back to Chillin when it reads null. Operation 1
    /// replays SendAction.
    /// </summary>
    public override void OnAdvancedNetworkMessage(InMessage msg)
    {
        byte byOperation = msg.ReadByte();
        if (byOperation == 0)
        {
            xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
            if (xPlayerLockedOnto == null)
            {
                ChangeAction(Action.Chillin);
                iCounter = 0;
            }
        }
        else if (byOperation == 1)
        {
            Action enNext = (Action)msg.ReadInt32();
            // ChangeAction clears sSubAction, and the line after it restores the received value.
            ChangeAction(enNext);
            sSubAction = msg.ReadString();
            if (msg.ReadBoolean())
            {
                iCounter = 0;
            }
        }
    }

    /// <summary>
    /// Answers the client's home-rectangle request (ID 0) with instruction 3, which carries X, Y,
    /// Width and Height as floats.
    /// </summary>
    public override void RequestFromClient(byte byInstructionID, params float[] afParams)
    {
        if (byInstructionID == 0) // Get HomeRec
        {
            SendClientInstruction(3, recHomeRectangle.X, recHomeRectangle.Y, recHomeRectangle.Width, recHomeRectangle.Height);
        }
    }

    /// <summary>
    /// Replays the host's decisions on a client. Instruction 2 starts spell 0, 4 starts spell 1, 5
    /// starts spell 2, 6 cancels a channel, 7 sets the next spell's color, and 8 scales out the
    /// spawn circle.
    /// </summary>
    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
        switch (byInstructionID)
        {
            case 0:
                Kill();
                break;
            case 1:
                {
                    // Instruction 1 carries: object ID, start X and Y, direction X and Y, and the
                    // target player's number.
                    ushort iTargetID = (ushort)afParams[0];
                    Vector2 v2Start = new Vector2(afParams[1], afParams[2]);
                    Vector2 v2Dir = new Vector2(afParams[3], afParams[4]);
                    byte iPlayer = (byte)afParams[5];

                    PlayerView xTargetView = Program.game._Player_GetPlayerViewByNumber(iPlayer, true);
                    PlayerEntity target = xTargetView != null ? xTargetView.xEntity : null;
                    // The object ID must be in dixDynamicEnvironment, or the indexer throws. An
                    // entry that is not a TelekineticThing, or a missing player, makes the client
                    // skip the effect.
                    TelekineticThing xDyn = Program.game.xEntityMaster.dixDynamicEnvironment[iTargetID] as TelekineticThing;
                    if (target != null && xDyn != null)
                    {
                        WizardTelekineticPoltergeistEffect xWatch = new WizardTelekineticPoltergeistEffect(v2Start, v2Dir, target, xDyn
                            , SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis,
                            SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
                        Program.game._EntityMaster_AddWatcher(xWatch);
                    }
                }
                break;
            case 2:
                {
                    CreateChannelEffect(0);
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = 0;
                    // Difficulty cuts the time by 10 percent per level, up to 70 percent at level
                    // 7, and elites halve it again. At level 5 the 120 frames become 60, and 30
                    // for an elite.
                    iFinishCastAt = 120;
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    enCurrentAction = Action.Channeling;
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    iCounter = 0;
                    // The host's first skull ID and RNG seed, so the client's skulls match the
                    // host's in ID and direction.
                    iNextSpellID = (ushort)afParams[0];
                    randGhostSummon = new Random((int)afParams[1]);
                    break;
                }
            case 3:
                // Marks the handshake done, which stops OnClientUpdate from sending more requests.
                recHomeRectangle = new Rectangle((int)afParams[0], (int)afParams[1], (int)afParams[2], (int)afParams[3]);
                iClientHasReceivedHomeRec = 1;
                break;
            case 4:
                {
                    iNextSpellID = (ushort)afParams[0];

                    ushort ID = (ushort)afParams[1];
                    // ushort.MaxValue means the host's target was not an Enemy. In that case, or
                    // when the enemy is unknown here, the client does not start channeling.
                    if (ID == ushort.MaxValue || !Program.game.dixEnemyList.ContainsKey(ID))
                    {
                        break;
                    }
                    xTargetOfSpell = Program.game.dixEnemyList[ID];

                    CreateChannelEffect(1);
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = 1;
                    iFinishCastAt = 180;
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(30);
                    iCounter = 0;
                    break;
                }
            case 5:
                {
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = 2;
                    iFinishCastAt = 60;
                    CreateChannelEffect(2);
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(20);
                    iCounter = 0;
                    break;
                }
            // Mirrors the host's cancel when the spell 1 target dies: back to Chillin, channel
            // overlay flagged for destruction, and the recoil animation restarted.
            case 6:
                enCurrentAction = Action.Chillin;
                if (xChannelEffect != null)
                {
                    xChannelEffect.bToBeDestroyed = true;
                }

                xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.RestartIfPlaying);
                iCounter = 0;
                break;
            case 7:
                // Only retextures an existing hand effect: animation 0 is the transition and
                // animation 1 the idle loop. Without an effect, only iNextSpell changes.
                iNextSpell = (int)afParams[0];
                if (xIdleHandEffect != null)
                {
                    string suffix = "Red";
                    if (iNextSpell == 1)
                    {
                        suffix = "Yellow";
                    }
                    else if (iNextSpell == 2)
                    {
                        suffix = "Teal";
                    }

                    xIdleHandEffect.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Transition/" + suffix);
                    xIdleHandEffect.xRenderComponent.AsAnimated().dixAnimations[1].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Idle/Effect/" + suffix);
                }
                break;
            // Scales out the spawn circle once and then drops the reference, so a repeated
            // instruction does nothing.
            case 8:
                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1, false, 16, xSpawnCircle), false);
                    xSpawnCircle = null;
                }
                break;
        }
    }

    /// <summary>
    /// Dispatches on the first value carried by the animation event. 0 releases the channeled
    /// spell, 1 rebuilds the hand glow, 2 picks the next spell, 3 returns the host to Chillin, 4
    /// makes a dark burst, 5 ends in Chillin, and 6 finishes the rise from the spawn circle.
    /// </summary>
    public override void OnAnimationCallback(AnimationInstruction xIns)
    {
        // Runs on every role. Only the choice of telekinesis target is limited to non-clients.
        if (xIns.xEvent.afAlterableValues[0] == 0)
        {
            if (cueChargeLoop != null)
            {
                cueChargeLoop.Stop();
                cueChargeLoop = null;
            }
            string suffix = "Red";
            if (iCurrentSpell == 1)
            {
                suffix = "Yellow";
            }
            else if (iCurrentSpell == 2)
            {
                suffix = "Teal";
            }

            Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Explode/" + suffix), new Vector2(47, 63), 4, 6, 92, 91, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
            xEff.xRenderComponent.fVirtualHeight = -3;

            if (iCurrentSpell == 0)
            {
                bGhostSummonDesignatedSound = false;

                // Skulls are 16 apart, centered on the rectangle and 80 above its top. For width
                // 100 that is 7 points, spanning 112, with X from X-6 to X+90.
                int iNumSkysBeamsToShoot = recHomeRectangle.Width / 16 + 1;

                for (int i = 0; i < iNumSkysBeamsToShoot; i++)
                {
                    lv2GhostSummonsRemaining.Add(new Vector2(recHomeRectangle.X + i * 16 - (iNumSkysBeamsToShoot * 16 - recHomeRectangle.Width) / 2, recHomeRectangle.Top - 80));
                }
                Program.game.xSoundSystem.PlayInterfaceCue("SkeletonWizard_SkullWaveSpawn");
                // The queued points are spawned by OnUpdate, one per frame, with arrival times
                // taken from this countdown.
                iGhostSummonHelpCountdown = 90;
            }
            else if (iCurrentSpell == 1)
            {
                // Fires only when the target is still alive, and starts the cooldown only then.
                if (xTargetOfSpell.xBaseStats.iHP > 0)
                {
                    // At difficulty 2 an elite waits 800-240-200 = 360 frames. At difficulty 7 a
                    // normal wizard gets -40, which means no wait.
                    iEliteMakingCooldown = 800 - (CAS.DifficultySetting * 120) - (bIsElite ? 200 : 0);
                    FireEliteProjectile(xTargetOfSpell as Enemy);
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        SortedAnimated.CreateChameleon(
                            xOwner.xTransform.v2Pos,
                            new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Effect/DeathMark"), new Vector2(27, 56), 4, 6, 54, 56, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true)));
                    xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 10;
                }
            }
            else if (iCurrentSpell == 2)
            {
                // Non-clients choose among idle objects anywhere, not only those inside the home
                // rectangle, and aim at a random player.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Find a valid telekinesis target.
                    List<TelekineticThing> lxPossibleTelekinesisTarget = new List<TelekineticThing>();
                    foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                    {
                        if (xDyn is TelekineticThing)
                        {
                            TelekineticThing xTDyn = xDyn as TelekineticThing;
                            if (xTDyn.iState == 0)
                            {
                                lxPossibleTelekinesisTarget.Add(xTDyn);
                            }
                        }
                    }
                    List<PlayerView> lxPlayers = Program.game._Players_GetPlayersSortedByNumber();
                    if (lxPlayers.Count > 0)
                    {
                        PlayerEntity xTarget = lxPlayers[CAS.RandomInLogic.Next(lxPlayers.Count)].xEntity;
                        float fHighestDistanceToPlayer = 0;
                        TelekineticThing xHighestSpot = null;
                        // Picks the object farthest from that player. Ties keep the earlier one,
                        // and an object at distance 0 is never picked.
                        for (int i = 0; i < lxPossibleTelekinesisTarget.Count; i++)
                        {
                            float iDistance = Vector2.Distance(lxPossibleTelekinesisTarget[i].xTransform.v2Pos, xTarget.xTransform.v2Pos);
                            if (iDistance > fHighestDistanceToPlayer)
                            {
                                xHighestSpot = lxPossibleTelekinesisTarget[i];
                                fHighestDistanceToPlayer = iDistance;
                            }
                        }

                        if (xHighestSpot != null)
                        {
                            Vector2 v2Start = xOwner.xTransform.v2Pos + new Vector2(0, -2);
                            // Points away from the player, then turns by a random amount between
                            // -1 and 1.
                            Vector2 v2Dir = -Utility.Normalize(xTarget.xTransform.v2Pos - v2Start);
                            v2Dir = Utility.RotateDirectionVector(v2Dir, -1 + (float)CAS.RandomInLogic.NextDouble() * 2);

                            WizardTelekineticPoltergeistEffect xWatch = new WizardTelekineticPoltergeistEffect(v2Start, v2Dir, xTarget, xHighestSpot
                                , SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
                            Program.game._EntityMaster_AddWatcher(xWatch);
                            // The server sends the choice to clients as instruction 1.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                SendClientInstruction(1, xHighestSpot.iID, v2Start.X, v2Start.Y, v2Dir.X, v2Dir.Y, xTarget.byPlayerNumberOnServer);
                            }
                        }
                    }
                }
            }

            // After any release, the counter restarts at -180, or -90 for elites. The frame-80
            // check in Chillin therefore comes 260 or 170 frames later.
            enCurrentAction = Action.Chillin;
            iCounter = -180;
            if (bIsElite)
            {
                iCounter /= 2;
            }
        }
        else if (xIns.xEvent.afAlterableValues[0] == 1)
        {
            if (xIdleHandEffect != null)
            {
                xIdleHandEffect.bToBeDestroyed = true;
            }
            string suffix = "Red";
            if (iNextSpell == 1)
            {
                suffix = "Yellow";
            }
            else if (iNextSpell == 2)
            {
                suffix = "Teal";
            }

            // Animation 0 is a one-shot transition that starts the looping idle animation 1.
            Dictionary<ushort, Animation> dixAnimations = new Dictionary<ushort, Animation>()
            {
                { 0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Transition/"+suffix), new Vector2(28, 45), 4, 6, 56, 44, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                 new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) ) },
            { 1, new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Idle/Effect/"+suffix), new Vector2(24, 45), 4, 18, 48, 41, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true) },
            };
            xIdleHandEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dixAnimations));
            // Shares the owner's transform and sits just behind the wizard at virtual height -1.
            xIdleHandEffect.xRenderComponent.xTransform = xOwner.xTransform;
            xIdleHandEffect.xRenderComponent.fVirtualHeight = -1;
        }
        else if (xIns.xEvent.afAlterableValues[0] == 2)
        {
            // Signal 2 lets an animation trigger the next choice.
            DecideNextSpell();
        }
        else if (xIns.xEvent.afAlterableValues[0] == 3)
        {
            // Only non-clients leave the channel here. Clients wait for the server to send the
            // state.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
        }
        else if (xIns.xEvent.afAlterableValues[0] == 4)
        {
            // A teal explosion, tinted black, scaled to 0.6 and attached to the wizard.
            string suffix = "Teal";
            Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Explode/" + suffix), new Vector2(45, 80), 4, 6, 92, 91, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
            xEff.xRenderComponent.xTransform = xOwner.xTransform;
            xEff.xRenderComponent.fVirtualHeight = 3;
            xEff.xRenderComponent.cColor = Color.Black;
            xEff.xRenderComponent.fScale = 0.6f;
        }
        else if (xIns.xEvent.afAlterableValues[0] == 5)
        {
            xOwner.xRenderComponent.SwitchAnimation(2);
            enCurrentAction = Action.Chillin;
            iCounter = 0;
        }
        else if (xIns.xEvent.afAlterableValues[0] == 6)
        {
            // Ends the rise: the wizard gets its colliders back and becomes targetable again,
            // clients are told to remove their circle, and the local circle scales out.
            xOwner.xRenderComponent.SwitchAnimation(201);
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xBaseStats.bUntargetable = false;
            iCounter = 0;
            SendClientInstruction(8);
            if (xSpawnCircle != null)
            {
                Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1, false, 16, xSpawnCircle), false);
                xSpawnCircle = null;
            }
        }
    }

    /// <summary>
    /// Runs the request handshake for the home rectangle before each normal update, then one extra
    /// catch-up update while client delay remains.
    /// </summary>
    public override void OnClientUpdate()
    {
        if (iClientHasReceivedHomeRec < 0)
        {
            // The counter starts at -1, so the first client update sends a request. Each later
            // request waits ClientDelayInFrames frames.
            if (++iClientHasReceivedHomeRec == 0)
            {
                iClientHasReceivedHomeRec = (short)-CAS.ClientDelayInFrames;
                SendServerRequest(0);
            }
        }

        // Client behaviour runs the same OnUpdate, which returns early for clients in several
        // places.
        OnUpdate();

        // While there is client delay to make up, each client update runs one extra update. bInCatchUpUpdate
        // stops that extra OnUpdate from nesting again.
        if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
        {
            bInCatchUpUpdate = true;
            // The owner's render component is advanced before the extra OnUpdate, so animation and
            // logic catch up together.
            xOwner.xRenderComponent.Update();
            OnUpdate();
            --iClientDelayToCover;
            bInCatchUpUpdate = false;
        }
    }

    /// <summary>
    /// Per-frame step. In order it handles the cooldown, the shadow, the counter, movement, buff
    /// counters, pending skulls, the state logic, the Wait subaction and head placement. A return
    /// at any stage skips every later step.
    /// </summary>
    public override void OnUpdate()
    {
        if (!bActive)
        {
            return;
        }
        // Counts down only while positive, so a value pushed negative by EliteProjectileCancelled
        // stays negative.
        if (iEliteMakingCooldown > 0)
        {
            --iEliteMakingCooldown;
        }
        xShadow.fAlpha = xOwner.xRenderComponent.fAlpha;

        // Each 4 pixels the sprite is raised narrows the shadow by 0.2. An offset of -4 gives an X
        // scale of 0.5, and 0 gives 0.7.
        float height = (xOwner.xRenderComponent.v2OffsetRenderPos.Y / -4);
        xShadow.v2Scale = new Vector2(0.7f - 0.2f * height, 1);

        // While rising, the shadow stays hidden except during animation 201.
        if (enCurrentAction == Action.Spawning)
        {
            if (xOwner.xRenderComponent.iActiveAnimation != 201)
            {
                xShadow.fAlpha = 0;
            }
        }
        // The counter advances before the death check, so a dying wizard still counts frames.
        iCounter++;

        if (bGonnaDie)
        {
            return;
        }

        // A drift impulse replaces the idle sway until it fades.
        if (v2RandMoveDir != Vector2.Zero)
        {
            xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * 0.5f;
            v2RandMoveDir *= 0.91f;
            if (v2RandMoveDir.Length() < 0.1f)
            {
                v2RandMoveDir = Vector2.Zero;
            }
        }
        else if (enCurrentAction != Action.Channeling && enCurrentAction != Action.Spawning)
        {
            // Idle sway with periods of 180 and 170 frames on the two axes, moving at most 0.15
            // pixels per frame. It pauses while channeling or spawning.
            iSubtleMovementCounter++;
            int iFrequency = 180;
            float fPortSpeedX = (float)iSubtleMovementCounter / iFrequency;
            float fMoveSpeedX = (float)Math.Sin(fPortSpeedX * ((float)Math.PI * 2f));
            iFrequency = 170;
            float fPortSpeedY = (float)iSubtleMovementCounter / iFrequency;
            float fMoveSpeedY = (float)Math.Cos(fPortSpeedY * ((float)Math.PI * 2f));
            xOwner.xTransform.v2Pos += new Vector2(fMoveSpeedX, fMoveSpeedY) * 0.15f;
        }

        // Buff counters tick here, and RenderBuffIcon reads them.
        if (xChanneledBuff != null)
        {
            xChanneledBuff.iCounter++;
        }
        for (int i = 0; i < lxActiveBuffs.Count; i++)
        {
            lxActiveBuffs[i].iCounter++;
        }

        if (iGhostSummonHelpCountdown > 0)
        {
            iGhostSummonHelpCountdown--;
        }
        // Spawns one queued skull per frame from 28 pixels above the wizard.
        if (lv2GhostSummonsRemaining.Count > 0)
        {
            Vector2 v2TargetPos = lv2GhostSummonsRemaining[0];
            Vector2 v2StartPos = xOwner.xTransform.v2Pos + new Vector2(0, -28);
            // Uses and advances the ID block reserved at spell start, one ID per skull.
            _EnemySpells_TwilightGhostSkull xSpell = (_EnemySpells_TwilightGhostSkull)Program.game._EntityMaster_AddSpellInstance(iNextSpellID++, SpellCodex.SpellTypes.TwilightGhostSkull, null, v2StartPos);
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = 65;
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
            // Direction comes from the shared seeded RNG. It is reversed when it lies within
            // distance 1 of the direction to the target, which for unit vectors means an angle
            // under 60 degrees.
            xSpell.v2FlyDir = Utility.RandomizeVector2Direction(randGhostSummon);
            if (Vector2.Distance(xSpell.v2FlyDir, Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos)) < 1.0f)
            {
                xSpell.v2FlyDir *= -1;
            }
            xSpell.v2TargetPos = v2TargetPos;
            xSpell.v2BulletDir = new Vector2(0, 1);
            xSpell.fFlyVelocity = 4;
            xSpell.fBulletVelocity = 1;
            // Later skulls get shorter arrival times as the countdown falls.
            xSpell.iTargetArriveTime = iGhostSummonHelpCountdown;
            if (!bGhostSummonDesignatedSound)
            {
                bGhostSummonDesignatedSound = true;
                xSpell.bPlaySound = true;
            }
            // Clients shorten the arrival time by up to 8 frames of delay, but not below 10. With
            // 12 frames and a delay of 5 the result is 7, raised to 10.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xSpell.iTargetArriveTime -= Math.Min(8, CAS.ClientDelayInFrames);
                if (xSpell.iTargetArriveTime < 10)
                {
                    xSpell.iTargetArriveTime = 10;
                }
            }
            xSpell.xRenderComponent.fVirtualHeight = 100;
            xSpell.xSpellOwner = xOwner;
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            // The attack collider uses the same layer 11 mask that OnCreation gives the wizard.
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(new int[] { 11 });
            xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;


            // When the local player is outside twilight, the skull starts at its twilight fade-out
            // alpha.
            if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                xSpell.xRenderComponent.fAlpha = xSpell.xRenderComponent.fTwilight_TargetFadeOutAlpha;
            }
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xSpell.xRenderComponent);

            lv2GhostSummonsRemaining.RemoveAt(0);
        }

        // In Chillin, clients return here, so they skip the cast logic, the Wait handling and head
        // placement while in this state.
        if (enCurrentAction == Action.Chillin)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            // At frame 80 the spell chosen earlier is fired.
            if (iCounter == 80)
            {
                // Fire based on next spell target.
                int iFireSpell = iNextSpell;
                // Taking the spell clears it. With -1, this check fires nothing but still counts
                // an action.
                iNextSpell = -1;

                // Spell 2 channels for 60 base frames, and instruction 5 sends clients the current
                // spell ID.
                if (iFireSpell == 2)
                {
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = iFireSpell;
                    iFinishCastAt = 60;
                    CreateChannelEffect(iFireSpell);
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(20);
                    iCounter = 0;
                    SendClientInstruction(5, iNextSpellID);
                }
                // The one-time elite start forces spell 1 here too, even after another branch has
                // started.
                if (bStartWithEliteProjectile)
                {
                    iFireSpell = 1;
                    bStartWithEliteProjectile = false;
                }
                if (iFireSpell == 1)
                {
                    CreateChannelEffect(iFireSpell);
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = iFireSpell;
                    iFinishCastAt = 180;
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(30);
                    // Spell 1 takes one fresh ID from the pool and sends it with the target's
                    // enemy ID, or MaxValue when the target is not an Enemy.
                    iNextSpellID = ISpellInstance.iIDPool++;
                    iCounter = 0;
                    ushort iTargetID = ushort.MaxValue;
                    if (xTargetOfSpell is Enemy)
                    {
                        iTargetID = (xTargetOfSpell as Enemy).iID;
                    }
                    SendClientInstruction(4, iNextSpellID, iTargetID);
                }

                if (iFireSpell == 0)
                {
                    CreateChannelEffect(iFireSpell);
                    enCurrentAction = Action.Channeling;
                    iCurrentSpell = iFireSpell;
                    iFinishCastAt = 120;
                    if (CAS.DifficultySetting > 0)
                    {
                        iFinishCastAt = (int)(iFinishCastAt * (1f - Math.Min(7, CAS.DifficultySetting) * 0.1f));
                    }
                    if (bIsElite)
                    {
                        iFinishCastAt = (int)(iFinishCastAt / 2f);
                    }
                    enCurrentAction = Action.Channeling;
                    xIdleHandEffect.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    iCounter = 0;
                    // Spell 0 reserves one ID per skull. For a width of 100 that is 7 IDs,
                    // matching the count OnAnimationCallback queues.
                    iNextSpellID = ISpellInstance.iIDPool;
                    // The seed is sent with instruction 2, so clients build the same RNG.
                    int iNewSeed = CAS.RandomInLogic.Next(10000);
                    randGhostSummon = new Random(iNewSeed);
                    ISpellInstance.iIDPool += (ushort)(recHomeRectangle.Width / 16 + 1);
                    SendClientInstruction(2, iNextSpellID, iNewSeed);
                }

                // Counted at every frame-80 check, which sets the parity DecideNextSpell uses.
                iActionsDone++;
            }
        }
        if (enCurrentAction == Action.Channeling)
        {
            // If the spell 1 target dies mid-channel, the cast is cancelled, the next spell is
            // chosen, the loop sound stops, and clients get instruction 6.
            if (iCurrentSpell == 1 && xTargetOfSpell.xBaseStats.iHP <= 0)
            {
                enCurrentAction = Action.Chillin;
                if (xChannelEffect != null)
                {
                    xChannelEffect.bToBeDestroyed = true;
                }

                xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.RestartIfPlaying);
                iCounter = 0;
                DecideNextSpell();

                if (cueChargeLoop != null)
                {
                    cueChargeLoop.Stop();
                    cueChargeLoop = null;
                }
                SendClientInstruction(6);
                return;
            }
            else
            {
                if (iCurrentSpell == 0)
                {
                    // For spell 0, skull overlays spawn every 60 frames from frame 12 until 40
                    // frames before the end. With 120 frames, side overlays come at 12 and 72 and
                    // a front overlay at 40.
                    int iMidChargeFrame = 12;
                    if (iCounter >= iMidChargeFrame && iCounter < iFinishCastAt - 40)
                    {
                        if ((iCounter - iMidChargeFrame) % 60 == 0)
                        {
                            Program.game.xSoundSystem.PlayCue("SkeletonWizard_ThreeSkulls", xOwner.xTransform);
                            Dictionary<ushort, Animation> dix = new Dictionary<ushort, Animation>()
                            {
                                { 0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/SkullsSide"), new Vector2(28, 49), 4, 16, 70, 43, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true) },
                            };
                            xExtraSkullSummonEffectSide = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dix));
                            xExtraSkullSummonEffectSide.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                            xExtraSkullSummonEffectSide.xRenderComponent.xTransform = xOwner.xTransform;
                            xExtraSkullSummonEffectSide.xRenderComponent.v2OffsetRenderPos = new Vector2(-7, -4);
                        }
                        else if ((iCounter - iMidChargeFrame) % 60 == 28)
                        {
                            Dictionary<ushort, Animation> dix = new Dictionary<ushort, Animation>()
                            {
                                { 0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/SkullsFront"), new Vector2(28, 49), 4, 16, 70, 43, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6), new AnimInsEvent(AnimInsEvent.EventType.SetVirtualHeight, 1)))},
                            };
                            xExtraSkullSummonEffectFront = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dix));
                            xExtraSkullSummonEffectFront.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                            xExtraSkullSummonEffectFront.xRenderComponent.xTransform = xOwner.xTransform;
                            xExtraSkullSummonEffectFront.xRenderComponent.v2OffsetRenderPos = new Vector2(-7, 2);
                        }
                    }
                }

                // At half cast the ones digit of the owner's animation ID becomes 2: 10 becomes
                // 12, and 30 becomes 32. Integer halving means 45 frames switch at frame 22.
                if (iCounter == iFinishCastAt / 2)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.xRenderComponent.iActiveAnimation / 10) * 10 + 2), Animation.CancelOptions.IgnoreIfPlaying);
                    xChannelEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                // At the end the ones digit becomes 4 and the next spell is chosen. The spell
                // itself is released later, when the animation sends signal 0.
                if (iCounter >= iFinishCastAt)
                {
                    enCurrentAction = Action.ChannelingFinished;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.xRenderComponent.iActiveAnimation / 10) * 10 + 4), Animation.CancelOptions.IgnoreIfPlaying);
                    xChannelEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);

                    DecideNextSpell();
                }
            }
        }
        else if (enCurrentAction == Action.Spawning)
        {
            // At frame 72 of the rise, animation 200 takes over from 202.
            if (iCounter == 72)
            {
                xOwner.xRenderComponent.SwitchAnimation(200);
            }
        }
        // "Wait" holds back the head update until the counter is no longer negative, then clears
        // itself.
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

        // Places the head only for animations that have an offset list. It cancels the body
        // animation's position offset, adds the per-frame offset plus (5,2), follows the vertical
        // bob, and faces the owner's direction.
        if (xHead != null && dilv2HatOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
        {
            // HEAD
            Vector2 v2Offset = dilv2HatOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
            xHead.xTransform.v2Pos = xOwner.xTransform.v2Pos;
            xHead.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
            xHead.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
            xHead.xRenderComponent.v2OffsetRenderPos += v2Offset + new Vector2(5, 2);
            xHead.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            xHead.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
        }
    }
}
