/*
 * Defines the cutscene events that a cutscene runs: sounds, animation and render tweaks, effects,
 * movement, player and bagman actions. Each event starts in OnEnter. Events that derive from
 * EntityEvent store the named entity in enEntityEnum and read xEntity only after calling
 * base.OnEnter. Most events set bToBeDestroyed during OnEnter so they act only once.
 * StopAnimationWhenOnFrame, CreateGhostImages, MoveEvent and SlimeMoveEvent keep working in Update
 * until they set that flag themselves. Sound events built with bStopAtSkip put their cue wrapper
 * in the cutscene master's lxCuesToStopAtSkip list, which skipping the cutscene can use to stop
 * them.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// Plays a sound at a fixed location.
    /// </summary>
    public class PlaySound : CutsceneEvent
    {
        /// <summary>
        /// Cue name handed to the sound system unchanged.
        /// </summary>
        public string sName;
        /// <summary>
        /// When true, the cue is played as a trackable cue and its wrapper is registered with the
        /// cutscene master. When false, no handle is kept.
        /// </summary>
        public bool bStopAtSkip;

        public PlaySound(string sName, bool bStopAtSkip = false)
        {
            this.sName = sName;
            this.bStopAtSkip = bStopAtSkip;
        }

        /// <summary>
        /// Flags the event for removal before the cue starts, so it is gone after this call
        /// whichever branch runs.
        /// </summary>
        public override void OnEnter()
        {
            this.bToBeDestroyed = true;
            if (bStopAtSkip)
            {
                // Only the trackable variant returns a CueWrapper, so only this branch has a
                // handle to store for skipping.
                SoundSystem.CueWrapper t_cue = Program.GetTheGame().xSoundSystem.PlayTrackableInterfaceCue(sName);
                Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(t_cue);
            }
            else
            {
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue(sName);
            }
        }
    }


    /// <summary>
    /// Plays a sound at an entity's position without parenting
    /// to it. No updating. Does not check if the entity is alive.
    /// </summary>
    public class PlayPositionedSound : CutsceneEvent
    {
        /// <summary>
        /// Cue name passed to PlayCue together with a world position.
        /// </summary>
        public string sName;
        public bool bStopAtSkip;
        public Vector2 v2Pos;
        /// <summary>
        /// NULL means the fixed v2Pos is used. Any other value asks OnEnter to copy that named
        /// entity's position.
        /// </summary>
        public NPCCodex.NPCTypes enAttachTo = NPCCodex.NPCTypes.NULL;

        public PlayPositionedSound(string sName, Vector2 v2Pos, bool bStopAtSkip = false)
        {
            this.sName = sName;
            this.bStopAtSkip = bStopAtSkip;
            this.v2Pos = v2Pos;
        }

        /// <summary>
        /// v2Pos stays at its default of Vector2.Zero here. If the named entity cannot be found at
        /// entry, the sound plays at the origin.
        /// </summary>
        public PlayPositionedSound(string sName, NPCCodex.NPCTypes enAttachTo, bool bStopAtSkip = false)
        {
            this.sName = sName;
            this.bStopAtSkip = bStopAtSkip;
            this.enAttachTo = enAttachTo;
        }

        public override void OnEnter()
        {
            // The position is read once, on entry. The cue gets a Vector2 rather than the
            // transform, so later movement of the entity does not move the sound.
            if (enAttachTo != NPCCodex.NPCTypes.NULL)
            {
                IEntity e = CAS.GetNamedEntity(enAttachTo);
                if (e != null)
                {
                    v2Pos = e.xTransform.v2Pos;
                }
            }
            this.bToBeDestroyed = true;
            if (bStopAtSkip)
            {
                // The positioned PlayCue overload returns a CueWrapper, which is kept so the cue
                // can be stopped at skip.
                SoundSystem.CueWrapper t_cue = Program.GetTheGame().xSoundSystem.PlayCue(sName, v2Pos);
                Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(t_cue);
            }
            else
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sName, v2Pos);
            }
        }
    }

    /// <summary>
    /// Plays a sound and parents it to an entity
    /// </summary>
    public class PlayAttachedSound : EntityEvent
    {
        /// <summary>
        /// Cue name played on the entity's transform.
        /// </summary>
        public string sName;
        /// <summary>
        /// Same meaning as in PlayPositionedSound: the returned wrapper is stored in
        /// lxCuesToStopAtSkip.
        /// </summary>
        public bool bStopAtSkip;

        /// <summary>
        /// Unlike PlayPositionedSound, this passes the entity's transform itself to PlayCue instead
        /// of a copied position.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            // Flagged before the null check, so the event still ends when the named entity is
            // missing and no sound plays.
            this.bToBeDestroyed = true;
            if (xEntity == null)
            {
                return;
            }
            this.bToBeDestroyed = true;
            if (bStopAtSkip)
            {
                SoundSystem.CueWrapper t_cue = Program.GetTheGame().xSoundSystem.PlayCue(sName, xEntity.xTransform);
                Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(t_cue);
            }
            else
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sName, xEntity.xTransform);
            }
        }

        /// <summary>
        /// enEntityEnum is the named entity whose transform the cue uses.
        /// </summary>
        public PlayAttachedSound(NPCCodex.NPCTypes enID, string sName, bool bStopAtSkip = false)
        {
            this.enEntityEnum = enID;
            this.sName = sName;
            this.bStopAtSkip = bStopAtSkip;
        }
    }

    /// <summary>
    /// Sets the HUD's zone title counter back to zero and ends at once.
    /// </summary>
    public class ShowZoneName : CutsceneEvent
    {
        public override void OnEnter()
        {
            this.bToBeDestroyed = true;
            Program.GetTheGame().xHUD.iZoneTitleCounter = 0;
        }
    }

    /// <summary>
    /// Makes the player do a jump-down; entities other than the player are skipped.
    /// </summary>
    public class JumpDownEvent : EntityEvent
    {
        /// <summary>
        /// Target Y handed to JumpDown.SetInfo.
        /// </summary>
        public float fTargetY;
        /// <summary>
        /// Collider layer bits handed to JumpDown.SetInfo.
        /// </summary>
        public int ibitColliderLayer;
        public float fVirtualHeightDifference;

        /// <summary>
        /// The event is flagged for removal up front, so every path, including the early return,
        /// ends it after one call.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.bToBeDestroyed = true;
            // Only the player type is handled. A named NPC or enemy makes this a no-op.
            if (xEntity == null ||
                xEntity.enEntityType != IEntity.EntityType.Player)
            {
                return;
            }

            PlayerEntity p_e = (xEntity as PlayerEntity);
            JumpDown t_jd = new JumpDown();
            // An empty rectangle is passed because this jump comes from the cutscene rather than
            // from a trigger area. The layer, height difference and target Y come from the
            // constructor.
            t_jd.SetInfo(Rectangle.Empty, ibitColliderLayer, fVirtualHeightDifference, fTargetY, 2);

            // IgnoreIfPlaying leaves the animation alone if it is already running, so it is not
            // restarted.
            p_e.xRenderComponent.SwitchAnimation(85, Animation.CancelOptions.IgnoreIfPlaying);
            // The new JumpDown is attached before the locked state is entered, so the player
            // already has jump data once locked.
            p_e.xJumpDown = t_jd;
            p_e.EnterLockedState();
            // Clears the player's input state after locking.
            p_e.xInput.Reset();
        }

        public JumpDownEvent(NPCCodex.NPCTypes enID, float fTargetY, int ibitColliderLayer, float fVirtualHeightDifference)
        {
            this.enEntityEnum = enID;
            this.fTargetY = fTargetY;
            this.ibitColliderLayer = ibitColliderLayer;
            this.fVirtualHeightDifference = fVirtualHeightDifference;
        }
    }

    /// <summary>
    /// Watches one entity's current animation and zeroes its fAnimationTimeWarp when a chosen frame
    /// is reached. It gives up without changes if the animation is switched first.
    /// </summary>
    public class StopAnimationWhenOnFrame : EntityEvent
    {
        /// <summary>
        /// Frame to stop on, compared against iRenderedFrame + 1. For example, iFrame 5 fires when
        /// iRenderedFrame is 4.
        /// </summary>
        public ushort iFrame;
        /// <summary>
        /// Animation that was active on entry. Any change from it ends the event.
        /// </summary>
        public ushort iAnim;
        /// <summary>
        /// Set for non-player entities. At most one of rc and rcP is set by OnEnter.
        /// </summary>
        public AnimatedRenderComponent rc;
        /// <summary>
        /// Set only for player entities.
        /// </summary>
        public PlayerRenderComponent rcP;

        /// <summary>
        /// Records the render component and its active animation. A missing entity or a render
        /// component of the wrong type ends the event at once.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (xEntity == null)
            {
                this.bToBeDestroyed = true;
                return;
            }

            // Players are checked first and use a PlayerRenderComponent. Every other entity must
            // expose an AnimatedRenderComponent.
            if (xEntity is PlayerEntity)
            {
                rcP = (xEntity.GetRenderComponentIfAny() as PlayerRenderComponent);
                if (rcP == null)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
                // Returns here so that rc stays null and Update takes the rcP branch.
                iAnim = rcP.iActiveAnimation;
                return;
            }

            rc = (xEntity.GetRenderComponentIfAny() as AnimatedRenderComponent);
            if (rc == null)
            {
                this.bToBeDestroyed = true;
                return;
            }
            iAnim = rc.iActiveAnimation;
        }

        public StopAnimationWhenOnFrame(NPCCodex.NPCTypes enID, ushort p_iFrame)
        {
            iFrame = p_iFrame;
            enEntityEnum = enID;
        }

        /// <summary>
        /// Runs every tick until one of the conditions fires. If the exact frame is never rendered
        /// while the recorded animation stays active, the event keeps waiting.
        /// </summary>
        public override void Update()
        {
            if (rc != null)
            {
                // A different animation means the cutscene or game moved on, so the event ends
                // without touching the time warp.
                if (rc.iActiveAnimation != iAnim)
                {
                    this.bToBeDestroyed = true;
                    return;
                }

                // This is an equality test, not a greater-or-equal test, so the frame must
                // actually be rendered. With iFrame 0, it fires only if iRenderedFrame equals -1.
                if (rc.GetCurrentAnimation().iRenderedFrame + 1 == iFrame)
                {
                    rc.fAnimationTimeWarp = 0;
                    this.bToBeDestroyed = true;
                    return;
                }
            }
            else if (rcP != null)
            {
                if (rcP.iActiveAnimation != iAnim)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
                if (rcP.GetCurrentAnimation().iRenderedFrame + 1 == iFrame)
                {
                    rcP.fAnimationTimeWarp = 0;
                    this.bToBeDestroyed = true;
                    return;
                }
            }
        }
    }


    /// <summary>
    /// Switches a named entity's animation once, through the game's
    /// _Entity_SwitchAnimationInUnknown helper.
    /// </summary>
    public class AnimationEvent : EntityEvent
    {
        public ushort iAnimation;

        public override void OnEnter()
        {
            base.OnEnter();
            // Flagged before the switch, so the event lasts only this call.
            this.bToBeDestroyed = true;
            Program.GetTheGame()._Entity_SwitchAnimationInUnknown(iAnimation, xEntity);
        }

        public AnimationEvent(NPCCodex.NPCTypes enID, ushort p_iAnimation)
        {
            this.iAnimation = p_iAnimation;
            this.enEntityEnum = enID;
        }

        /// <summary>
        /// Same as the other constructor with the arguments swapped, so callers may give them in
        /// either order.
        /// </summary>
        public AnimationEvent(ushort p_iAnimation, NPCCodex.NPCTypes enID)
        {
            this.iAnimation = p_iAnimation;
            this.enEntityEnum = enID;
        }
    }

    /// <summary>
    /// Sets a named entity's render alpha at once and stops any fade-out watcher that would keep
    /// changing it.
    /// </summary>
    public class SetAlpha : EntityEvent
    {
        public float fAlpha;

        public override void OnEnter()
        {
            base.OnEnter();
            this.bToBeDestroyed = true;

            if (xEntity != null)
            {
                // NPC-type entities are cast to Enemy here, the same as enemies.
                if (xEntity.enEntityType == IEntity.EntityType.Player)
                {
                    (xEntity as PlayerEntity).xRenderComponent.fAlpha = fAlpha;
                    // Removes every FadeOutRenderComponent watcher bound to this exact render
                    // component, matched by reference. Watchers for other components are left
                    // running.
                    for(int i = 0; i < Program.game.xEntityMaster.lxWatchers.Count; i++)
                    {
                        if (Program.game.xEntityMaster.lxWatchers[i] is Watchers.FadeOutRenderComponent &&
                            (Program.game.xEntityMaster.lxWatchers[i] as Watchers.FadeOutRenderComponent).rc == (xEntity as PlayerEntity).xRenderComponent)
                        {
                            Program.game.xEntityMaster.lxWatchers[i].bToBeDestroyed = true;
                        }
                    }
                }
                else if (xEntity.enEntityType == IEntity.EntityType.Enemy ||
                    xEntity.enEntityType == IEntity.EntityType.NPC)
                {
                    (xEntity as Enemy).xRenderComponent.fAlpha = fAlpha;
                    for (int i = 0; i < Program.game.xEntityMaster.lxWatchers.Count; i++)
                    {
                        if (Program.game.xEntityMaster.lxWatchers[i] is Watchers.FadeOutRenderComponent &&
                            (Program.game.xEntityMaster.lxWatchers[i] as Watchers.FadeOutRenderComponent).rc == (xEntity as Enemy).xRenderComponent)
                        {
                            Program.game.xEntityMaster.lxWatchers[i].bToBeDestroyed = true;
                        }
                    }
                }
                else if (xEntity is StaticEnvironment)
                {
                    (xEntity as StaticEnvironment).xRenderComponent.fAlpha = fAlpha;
                }
            }
        }

        public SetAlpha(float fAlpha, NPCCodex.NPCTypes enID)
        {
            this.fAlpha = fAlpha;
            this.enEntityEnum = enID;
        }
    }

    /// <summary>
    /// Sets a named entity's render virtual height once.
    /// </summary>
    public class SetVirtualHeight : EntityEvent
    {
        public float fVirtualHeight;

        public override void OnEnter()
        {
            base.OnEnter();
            this.bToBeDestroyed = true;

            // Player, enemy and NPC use their typed render component. Any other entity falls back
            // to GetRenderComponentIfAny and is skipped if that returns null.
            if (xEntity != null)
            {
                if (xEntity.enEntityType == IEntity.EntityType.Player)
                {
                    (xEntity as PlayerEntity).xRenderComponent.fVirtualHeight = fVirtualHeight;
                }
                else if (xEntity.enEntityType == IEntity.EntityType.Enemy ||
                    xEntity.enEntityType == IEntity.EntityType.NPC)
                {
                    (xEntity as Enemy).xRenderComponent.fVirtualHeight = fVirtualHeight;
                }
                else
                {
                    RenderComponent r = xEntity.GetRenderComponentIfAny();
                    if (r != null)
                    {
                        r.fVirtualHeight = fVirtualHeight;
                    }
                }
            }
        }

        public SetVirtualHeight(float fVirtualHeight, NPCCodex.NPCTypes enID)
        {
            this.fVirtualHeight = fVirtualHeight;
            this.enEntityEnum = enID;
        }
    }

    /// <summary>
    /// Adds a bagman to the entity master under a byte id.
    /// </summary>
    public class CreateBagmanEvent : CutsceneEvent
    {
        Bagmen.Bagman xBagman;
        /// <summary>
        /// Byte id handed to _EntityMaster_AddBagman with the bagman. BagmanInstructionEvent looks
        /// bagmen up by a byte id in dbyxBagmen.
        /// </summary>
        byte byID;

        public override void OnEnter()
        {
            Program.GetTheGame()._EntityMaster_AddBagman(xBagman, byID);
        }

        public CreateBagmanEvent(Bagmen.Bagman xBagman, byte byID)
        {
            this.xBagman = xBagman;
            this.byID = byID;
        }
    }

    public class ShowZoneTitleEvent : CutsceneEvent
    {
        public override void OnEnter()
        {
            this.bToBeDestroyed = true;
            Program.game.xHUD.iZoneTitleCounter = 0;
        }
    }

    /// <summary>
    /// Sends one instruction with float parameters to the bagman stored under byID in dbyxBagmen.
    /// </summary>
    public class BagmanInstructionEvent : CutsceneEvent
    {
        byte byID;
        byte byInsruction;
        float[] afParams;

        public override void OnEnter()
        {
            // An id that is not present in dbyxBagmen means the instruction is dropped without
            // error.
            if (Program.GetTheGame().xEntityMaster.dbyxBagmen.ContainsKey(byID))
            {
                Program.GetTheGame().xEntityMaster.dbyxBagmen[byID].OnInstruction(byInsruction, afParams);
            }
        }

        /// <summary>
        /// Because afParams is a params array, a call with no extra floats passes an empty array,
        /// not null.
        /// </summary>
        public BagmanInstructionEvent(byte byID, byte byInstructionID, params float[] afParams)
        {
            this.byID = byID;
            this.byInsruction = byInstructionID;
            this.afParams = afParams;
        }
    }

    /// <summary>
    /// Spawns an animated effect at a world position, or at an offset from a named entity.
    /// </summary>
    public class EffectEvent : CutsceneEvent
    {
        public SortedAnimated.SortedAnimatedEffects enEffectType;
        public Vector2 v2Position;
        public float fVirtualHeight;
        /// <summary>
        /// When this resolves to an existing entity, v2Position is treated as an offset from that
        /// entity.
        /// </summary>
        public NPCCodex.NPCTypes enRelativeTo = NPCCodex.NPCTypes.NULL;
        public override void OnEnter()
        {
            base.OnEnter();
            // For example, an offset of (10, -20) with the entity at (100, 200) spawns the effect
            // at (110, 180). The sum is written back into v2Position.
            if (CAS.GetNamedEntity(enRelativeTo) != null)
            {
                v2Position = v2Position + CAS.GetNamedEntity(enRelativeTo).xTransform.v2Pos;
            }
            // The effect is created with an Unregistered sub-layer and a NotLoaded world region,
            // then added through the effect master, which returns it for the height tweak below.
            SortedAnimated s = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Position,
                enEffectType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Adds to the effect's own starting virtual height rather than replacing it. A
            // starting height of 5 with fVirtualHeight 10 gives 15.
            s.xRenderComponent.fVirtualHeight = s.xRenderComponent.fVirtualHeight + fVirtualHeight; 
        }

        public EffectEvent(SortedAnimated.SortedAnimatedEffects enEffectType, Vector2 v2Position)
        {
            this.v2Position = v2Position;
            this.enEffectType = enEffectType;
        }

        public EffectEvent(SortedAnimated.SortedAnimatedEffects enEffectType, Vector2 v2Position, float fVirtualHeight)
        {
            this.v2Position = v2Position;
            this.enEffectType = enEffectType;
            this.fVirtualHeight = fVirtualHeight;
        }

        public EffectEvent(SortedAnimated.SortedAnimatedEffects enEffectType, NPCCodex.NPCTypes enRelativeToNPC, Vector2 v2Position, float fVirtualHeight = 0)
        {
            enRelativeTo = enRelativeToNPC;
            this.v2Position = v2Position;
            this.enEffectType = enEffectType;
            this.fVirtualHeight = fVirtualHeight;
        }
    }

    /// <summary>
    /// Spawns ghost images of a named entity every few Update ticks until a tick count is reached.
    /// </summary>
    public class CreateGhostImages : CutsceneEvent
    {
        /// <summary>
        /// Starts at -1 so the first Update raises it to 0. Since 0 is a multiple of any interval,
        /// an image spawns on the first tick.
        /// </summary>
        public int iCounter = -1;
        public NPCCodex.NPCTypes enEntity;
        public RenderComponent rc;
        /// <summary>
        /// Counter value at which the event ends. An image is still spawned on that tick if the
        /// count is a multiple of the interval.
        /// </summary>
        public int iDestroyAt;
        /// <summary>
        /// Used as a modulus, so it must be non-zero. With interval 5 and iDestroyAt 20, images
        /// spawn at counts 0, 5, 10, 15 and 20, five in all.
        /// </summary>
        public int iSpawnGhostImageInterval;
        /// <summary>
        /// Set only by the constructors that take a colour. It chooses which VFX_GenericGhostImage
        /// constructor is used.
        /// </summary>
        public bool bUseOverlayColor;
        public Color cOverlayColor = Color.White;
        public float fFadeSpeed = 0.03f;
        public float fStartAlpha = 0.7f;
        public float fScaleChange = 0;

        public CreateGhostImages(NPCCodex.NPCTypes enEntity, int iSpawnGhostImageInterval, int iDestroyAt)
        {
            this.enEntity = enEntity;
            this.iDestroyAt = iDestroyAt;
            this.iSpawnGhostImageInterval = iSpawnGhostImageInterval;
        }

        /// <summary>
        /// Uses the default fade speed, start alpha and scale change from the field initialisers.
        /// </summary>
        public CreateGhostImages(NPCCodex.NPCTypes enEntity, int iSpawnGhostImageInterval, int iDestroyAt, Color cOverlayColor)
        {
            bUseOverlayColor = true;
            this.cOverlayColor = cOverlayColor;
            this.enEntity = enEntity;
            this.iDestroyAt = iDestroyAt;
            this.iSpawnGhostImageInterval = iSpawnGhostImageInterval;
        }

        public CreateGhostImages(NPCCodex.NPCTypes enEntity, int iSpawnGhostImageInterval, int iDestroyAt, Color cOverlayColor, 
            float fFadeSpeed = 0.03f, float fStartAlpha = 0.7f, float fScaleChange = 0)
        {
            bUseOverlayColor = true;
            this.cOverlayColor = cOverlayColor;
            this.enEntity = enEntity;
            this.iDestroyAt = iDestroyAt;
            this.iSpawnGhostImageInterval = iSpawnGhostImageInterval;
            this.fFadeSpeed = fFadeSpeed;
            this.fStartAlpha = fStartAlpha;
            this.fScaleChange = fScaleChange;
        }

        /// <summary>
        /// Looks up the render component once. Later changes to the entity's render component are
        /// not followed.
        /// </summary>
        public override void OnEnter()
        {
            // The dictionary is checked first, so a missing named entity ends the event before e
            // is used.
            if (!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enEntity))
            {
                this.bToBeDestroyed = true;
                return;
            }
            IEntity e = CAS.GetNamedEntity(enEntity);
            if (e is PlayerEntity)
            {
                rc = (e as PlayerEntity).xRenderComponent;
            }
            else if (e.enEntityType == IEntity.EntityType.Enemy || e.enEntityType == IEntity.EntityType.NPC)
            {
                rc = (e as Enemy).xRenderComponent;
            }
        }

        public override void Update()
        {
            if (rc == null)
            {
                this.bToBeDestroyed = true;
                return;
            }
            // Incremented before the modulus test, which is why iCounter starts at -1.
            iCounter++;
            if (iCounter % iSpawnGhostImageInterval == 0)
            {
                // A rc that is still null, because the named entity was neither a player nor an
                // Enemy or NPC, ends the event before this branch.
                if (rc is PlayerRenderComponent)
                {
                    // Player ghost images get only the owner, so overlay colour, fade speed, start
                    // alpha and scale change affect only generic ghost images.
                    Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage((rc as PlayerRenderComponent).xOwnerObject.Owner));
                    
                }
                else
                {
                    if(!bUseOverlayColor)
                    {
                        // Each image is placed at the component's position on this tick, so moving
                        // entities leave a trail.
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(rc.xTransform.v2Pos, rc, fFadeSpeed, fStartAlpha, fScaleChange));
                    }
                    else
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(rc.xTransform.v2Pos, rc, cOverlayColor, fFadeSpeed, fStartAlpha, fScaleChange));
                    }
                    
                }
            }
            if (iCounter >= iDestroyAt)
            {
                this.bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Shows a tip text in the local player's bag-of-tricks GUI.
    /// </summary>
    public class BagOfTricksEvent : CutsceneEvent
    {
        string sTipsReference;
        public override void OnEnter()
        {
            // The text comes from the NoticesAndTips library under the reference given. Whether a
            // translation exists is passed alongside it.
            Program.GetTheGame().xLocalPlayer.xGUIStuff.SetBagOfTricks(CAS.GetLibraryText("NoticesAndTips", sTipsReference),
                CAS.TranslationExists("NoticesAndTips", sTipsReference));
            this.bToBeDestroyed = true;
        }

        public BagOfTricksEvent(string sTips)
        {
            this.sTipsReference = sTips;
        }
    }


    /// <summary>
    /// Revives every player in dixPlayers through the game's combat revive routine.
    /// </summary>
    public class ReviveAllPlayers : CutsceneEvent
    {
        public override void OnEnter()
        {
            foreach (PlayerView v in Program.GetTheGame().dixPlayers.Values)
            {
                Program.GetTheGame()._Player_CombatRevivePlayer(v);
            }
        }
    }

    /// <summary>
    /// Refreshes all players' HP and reusables, with or without the effect, as chosen at
    /// construction.
    /// </summary>
    public class RefreshHPAndReusables : CutsceneEvent
    {
        public bool bWithEffect;

        public RefreshHPAndReusables(bool bWithEffect = false)
        {
            this.bWithEffect = bWithEffect;
        }
        public override void OnEnter()
        {
            Program.game._Players_RefreshHPAndReusables(bWithEffect);
        }
    }

    /// <summary>
    /// Spawns an animated effect that follows a named entity, offset by v2RelativePosition.
    /// </summary>
    public class AttachedEffectEvent : EntityEvent
    {
        public SortedAnimated.SortedAnimatedEffects enEffectType;
        public Vector2 v2RelativePosition;
        /// <summary>
        /// Added to the entity's virtual height. Values of 10000 or more also move the effect into
        /// GUI rendering.
        /// </summary>
        public float fExtraVirtualHeight;
        public override void OnEnter()
        {
            base.OnEnter();
            this.bToBeDestroyed = true;
            if (xEntity == null)
            {
                return;
            }
            // Created at Vector2.Zero because its transform is replaced right after with the
            // entity's transform.
            SortedAnimated s = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                enEffectType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            s.xRenderComponent.xTransform = xEntity.xTransform;
            // The relative position becomes a render offset on top of the entity's transform, not
            // a change to the world position.
            s.xRenderComponent.v2OffsetRenderPos = v2RelativePosition;
            // The component is unregistered from its normal registration before GUI registration,
            // so it is registered only once.
            if (fExtraVirtualHeight >= 10000)
            {
                s.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(s.xRenderComponent);
            }
            // For enemies, NPCs and players, the height starts from the entity's own render
            // height, and a MatchRenderOffsetWatcher keeps the render offset in step. For example,
            // an enemy at height 20 with extra 1 gives 21. Other entity types keep the effect's
            // default height and get no watcher.
            if (xEntity.enEntityType == IEntity.EntityType.NPC ||
                xEntity.enEntityType == IEntity.EntityType.Enemy)
            {
                s.xRenderComponent.fVirtualHeight = (xEntity as Enemy).xRenderComponent.fVirtualHeight + fExtraVirtualHeight;
                Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher((xEntity as Enemy).xRenderComponent, s.xRenderComponent, v2RelativePosition), true);
            }
            else if (xEntity.enEntityType == IEntity.EntityType.Player)
            {
                s.xRenderComponent.fVirtualHeight = (xEntity as PlayerEntity).xRenderComponent.fVirtualHeight + fExtraVirtualHeight;
                Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher((xEntity as PlayerEntity).xRenderComponent, s.xRenderComponent, v2RelativePosition), true);
            }
        }

        public AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects enEffectType, 
            NPCCodex.NPCTypes enID, Vector2 v2RelativePosition, float fExtraVirtualHeight = 1)
        {
            this.fExtraVirtualHeight = fExtraVirtualHeight;
            this.v2RelativePosition = v2RelativePosition;
            this.enEffectType = enEffectType;
            this.enEntityEnum = enID;
        }
    }

    /// <summary>
    /// Shows an item notice image over a named entity. It can optionally pause on a custom item-get
    /// animation for an NPC or enemy.
    /// </summary>
    public class ItemGetAnimationEvent : EntityEvent
    {
        public ItemCodex.ItemTypes enItemType;
        /// <summary>
        /// Extra frames added to both iFadeFrame and iFinishFrame at the end of OnEnter.
        /// </summary>
        public int iLongerTime;
        /// <summary>
        /// Animation id for the custom item-get pause. Zero turns the pause off. It is used only
        /// for NPC and enemy entities.
        /// </summary>
        public ushort iPauseWhileInAnimation;
        /// <summary>
        /// For players, this is added to the notice's render offset. For others, it is added to the
        /// spawn position.
        /// </summary>
        public Vector2 v2Offset = Vector2.Zero;
        public override void OnEnter()
        {
            base.OnEnter();
            this.bToBeDestroyed = true;
            if (xEntity == null)
            {
                return;
            }
            NoticeImage n;
            // The player's notice is built on the player's render component. Other entities get a
            // notice at a fixed copy of their position.
            if (xEntity.enEntityType == IEntity.EntityType.Player)
            {
                n = Program.GetTheGame()._EffectMaster_AddEffect(new NoticeImage((xEntity as PlayerEntity).xRenderComponent,
                    enItemType, NoticeImage.ItemNoticeType.Immediate));
                n.xRenderComponent.fVirtualHeight = (xEntity as PlayerEntity).xRenderComponent.fVirtualHeight;
                // Alpha starts at 0 on both paths.
                n.xRenderComponent.fAlpha = 0;
                n.xRenderComponent.v2OffsetRenderPos = n.xRenderComponent.v2OffsetRenderPos + v2Offset;
                
            }
            else
            {
                n = Program.GetTheGame()._EffectMaster_AddEffect(new NoticeImage(xEntity.xTransform.v2Pos + v2Offset,
                    enItemType, NoticeImage.ItemNoticeType.Immediate));
                n.xRenderComponent.fAlpha = 0;

                if (xEntity.enEntityType == IEntity.EntityType.NPC ||
                xEntity.enEntityType == IEntity.EntityType.Enemy)
                {
                    n.xRenderComponent.fVirtualHeight = (xEntity as Enemy).xRenderComponent.fVirtualHeight;

                    // A non-zero id sets fixed pause, fade and finish frames and binds the enemy's
                    // render component with the custom animation id.
                    if (iPauseWhileInAnimation != 0)
                    {
                        n.iPauseFrame = 50;
                        n.iFadeFrame = 51;
                        n.iFinishFrame = 60;
                        n.xARC = (xEntity as Enemy).xRenderComponent;
                        n.iCustomItemGetAnimationID = iPauseWhileInAnimation;
                    }
                }
            }

            // Added after the branches, so it also shifts the fixed frames. For example,
            // iLongerTime 30 with the pause set gives fade 81 and finish 90, while iPauseFrame
            // stays 50.
            n.iFadeFrame += iLongerTime;
            n.iFinishFrame += iLongerTime;
        }

        public ItemGetAnimationEvent(ItemCodex.ItemTypes enItemType, NPCCodex.NPCTypes enID, int iLongerTime = 0,
            ushort iPauseWhileInAnimation = 0)
        {
            this.iPauseWhileInAnimation = iPauseWhileInAnimation;
            this.enItemType = enItemType;
            this.enEntityEnum = enID;
            this.iLongerTime = iLongerTime;
        }
        public ItemGetAnimationEvent(ItemCodex.ItemTypes enItemType, NPCCodex.NPCTypes enID, Vector2 v2Offset, 
            int iLongerTime = 0, ushort iPauseWhileInAnimation = 0)
        {
            this.v2Offset = v2Offset;
            this.iPauseWhileInAnimation = iPauseWhileInAnimation;
            this.enItemType = enItemType;
            this.enEntityEnum = enID;
            this.iLongerTime = iLongerTime;
        }
    }

    /// <summary>
    /// Teleports a named entity to an absolute position, or to an offset from another named entity.
    /// </summary>
    public class SetPositionEvent : EntityEvent
    {
        public Vector2 v2PositionToSet;
        /// <summary>
        /// The transform of the entity being moved, captured in OnEnter.
        /// </summary>
        public TransformComponent xTransformToSet;
        public NPCCodex.NPCTypes enRelativeTo = NPCCodex.NPCTypes.NULL;
        public SetPositionEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2Position)
        {
            this.enEntityEnum = p_enEntity;
            this.v2PositionToSet = p_v2Position;
        }

        public SetPositionEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2Position, NPCCodex.NPCTypes enRelativeTo)
        {
            this.enRelativeTo = enRelativeTo;
            this.enEntityEnum = p_enEntity;
            this.v2PositionToSet = p_v2Position;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (xEntity == null)
            {
                bToBeDestroyed = true;
                return;
            }
            bToBeDestroyed = true;
            xTransformToSet = xEntity.xTransform;
            // When the lookup for enRelativeTo gives null, v2PositionToSet is used as an absolute
            // position. Otherwise, it is an offset from that entity's position.
            IEntity e = CAS.GetNamedEntity(enRelativeTo);
            if (e == null)
            {
                // v2ServerPos is set together with v2Pos, like SetBoth in the relative branch, so
                // both start at the same point.
                xTransformToSet.v2Pos = xTransformToSet.v2ServerPos = v2PositionToSet;
            }
            else
            {
                xTransformToSet.SetBoth(e.xTransform.v2Pos + v2PositionToSet);
            }
        }
    }

    /*
     * 
     * This moves an entity to a certain dir until time finishes.
     * 
     */
    public class MoveEvent : EntityEvent
    {
        /// <summary>
        /// Added as given, scaled by fMoveSpeed each tick; it is not normalised, so its length
        /// changes the distance covered.
        /// </summary>
        public Vector2 v2MoveDir;
        public float fMoveSpeed;
        public ushort iStartAnimation;
        public ushort iEndAnimation;
        public bool bIgnoreAnimation;
        public int iTicksLeft;
        /// <summary>
        /// Speed multiplier applied after each tick. A value of 1 keeps a constant speed.
        /// </summary>
        public float fAcceleration = 1;

        /// <summary>
        /// The first two constructors set bIgnoreAnimation, so no start or end animation is played.
        /// Only the constructor with animation ids plays them.
        /// </summary>
        public MoveEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2MoveDir, float p_fMoveSpeed, int iTimeToRun)
        {
            this.enEntityEnum = p_enEntity;
            this.v2MoveDir = p_v2MoveDir;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iTicksLeft = iTimeToRun;
            this.bIgnoreAnimation = true;
        }
        public MoveEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2MoveDir, float p_fMoveSpeed, int iTimeToRun, float fAcceleration)
        {
            this.enEntityEnum = p_enEntity;
            this.v2MoveDir = p_v2MoveDir;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iTicksLeft = iTimeToRun;
            this.bIgnoreAnimation = true;
            this.fAcceleration = fAcceleration;
        }

        public MoveEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2MoveDir, float p_fMoveSpeed, ushort p_iStartAnim, ushort p_iEndAnim, int iTimeToRun)
        {
            this.enEntityEnum = p_enEntity;
            this.v2MoveDir = p_v2MoveDir;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iStartAnimation = p_iStartAnim;
            this.iEndAnimation = p_iEndAnim;
            this.iTicksLeft = iTimeToRun;
        }

        /// <summary>
        /// Moves the entity by v2MoveDir times fMoveSpeed each tick, then scales the speed. For
        /// example, speed 2, acceleration 0.5 and 3 ticks move 2, then 1, then 0.5, for 3.5 times
        /// v2MoveDir in total. Only v2Pos is written here, not v2ServerPos.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Returns without flagging once no ticks remain, so an event made with zero or
            // negative time does not move.
            if (iTicksLeft <= 0)
            {
                return;
            }
            xEntity.xTransform.v2Pos = xEntity.xTransform.v2Pos + (v2MoveDir * fMoveSpeed);
            iTicksLeft--;
            fMoveSpeed *= fAcceleration;
            // The end animation is switched on the same tick as the final step, right after the
            // last move.
            if (iTicksLeft <= 0)
            {
                this.bToBeDestroyed = true;
                if (!bIgnoreAnimation)
                {
                    Program.GetTheGame()._Entity_SwitchAnimationInUnknown(iEndAnimation, xEntity);
                }
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (xEntity == null)
            {
                bToBeDestroyed = true;
                return;
            }
            // The start animation is played on entry only when the animation-aware constructor was
            // used.
            if (!bIgnoreAnimation)
            {
                Program.GetTheGame()._Entity_SwitchAnimationInUnknown(iStartAnimation, xEntity);
            }
        }
    }

    /// <summary>
    /// MoveEvent for a slime enemy that advances only while its animation shows certain frames.
    /// </summary>
    public class SlimeMoveEvent : MoveEvent
    {
        Enemy slime;
        public SlimeMoveEvent(NPCCodex.NPCTypes p_enEntity, Vector2 p_v2MoveDir, float p_fMoveSpeed, ushort p_iStartAnim, ushort p_iEndAnim, int iTimeToRun) :
            base(p_enEntity, p_v2MoveDir, p_fMoveSpeed, p_iStartAnim, p_iEndAnim, iTimeToRun)
        {
            this.enEntityEnum = p_enEntity;
            this.v2MoveDir = p_v2MoveDir;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iStartAnimation = p_iStartAnim;
            this.iEndAnimation = p_iEndAnim;
            this.iTicksLeft = iTimeToRun;
        }

        /// <summary>
        /// Ticks count down only on the gated frames, so the total real time is longer than
        /// iTimeToRun ticks.
        /// </summary>
        public override void Update()
        {
            int iFrame = slime.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            // Moves only while the rendered frame is in the range 2 to 6 as tested by
            // Utility.IsWithinRange. On other frames, the slime holds still and no tick is used.
            if (Utility.IsWithinRange(iFrame, 2, 6))
            {
                base.Update();
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The cast runs after base.OnEnter resolves xEntity. It gives null for entities that
            // are not enemies.
            slime = xEntity as Enemy;
        }
    }

}
