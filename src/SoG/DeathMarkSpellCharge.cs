/*
 * Runs the targeting phase of a mark spell: while charging, the owner's movement input steers a
 * ground marker, and each update picks the nearest enemy that can be marked. Enter builds the
 * marker effect, its colliders and an invisible sorted render component. It also makes the first
 * pick and, for the local player only, hooks RenderInterface to draw a dotted guide line and a
 * faint icon over the pick. Release sends the pick to the server as request 100, or 101 for no
 * target, and then tears everything down through Abort. ExecuteSpellCallback later spends EP,
 * computes damage from ATK and MATK, and spawns the mark instance on the picked enemy; clients
 * skip that step.
 */
namespace SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

public class DeathMarkSpellCharge : TargetableSpellCharge
{
    /// <summary>
    /// Not read or changed anywhere in this class.
    /// </summary>
    public int iFlashDir = 1;
    /// <summary>
    /// White-flash strength on the owner's sprite; Update lowers it by 0.05 per update while it is
    /// positive, so a flash from 1 lasts 20 updates.
    /// </summary>
    public float fFlashGrade;
    /// <summary>
    /// Detach resets the owner's colour only if it still equals this value.
    /// </summary>
    public Color cFlashCol = Color.PaleGoldenrod;
    public Enemy xSelectedEnemy;
    /// <summary>
    /// Transform of a giant worm segment that FindEnemy prefers over regular enemies; null when no
    /// segment is chosen.
    /// </summary>
    public TransformComponent xOverrideTarget;
    /// <summary>
    /// Screen anchor for the mark icon when a worm segment is targeted; Vector2.Zero means "use the
    /// selected enemy instead", which RenderInterface tests for.
    /// </summary>
    public Vector2 v2OverrideIndicatorPosition;
    /// <summary>
    /// Created only for the local player, so Abort must null-check it.
    /// </summary>
    public DelegateRenderComponent rcDelegate;
    /// <summary>
    /// Last non-zero direction the marker moved in; it keeps its old value while the marker is
    /// still.
    /// </summary>
    public Vector2 v2MoveDir;
    public Vector2 v2LastPos;
    /// <summary>
    /// Counts Update calls; it is only incremented in this class.
    /// </summary>
    public int iNetworkCounter;
    public DeathMarkSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
        : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
    {
        // Five entries, one per charge level, indexed by iChargeLevel - 1 in ExecuteSpellCallback;
        // only the first level costs EP.
        liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkEPCost), 0, 0, 0, 0 };
        enBaseSpell = SpellCodex.SpellTypes._Magic_Support_DeathMark;
        fMaxRange = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkMaxRange);
        this.iMaxChargeLevel = iMaxChargeLevel;
        bIsMagicSpell = true;
        OnConstructed();
    }
    public override void Enter(PlayerView xOwnerView)
    {
        // Remote players' charges run the same logic but must not show a reticle, so this flag
        // decides below whether the target effect stays registered for rendering.
        bool bMeIsMe = (Program.GetTheGame().xLocalPlayer == xOwnerView);
        xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_BlinkLike,
            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        base.Enter(xOwnerView);
        // A third or later chained cast shows animation 4 and a second shows 2; Update drops back
        // to animation 10 once the chain count returns to zero.
        if (xOwnerView.xEntity.iSubsequentBlinkCasts > 1) { xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(4); }
        else if (xOwnerView.xEntity.iSubsequentBlinkCasts > 0) { xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(2); };
        // Playback speed grows as the charge speed modifier shrinks, e.g. a modifier of 0.8 plays
        // at 1.2.
        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier)); //520
        xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire,
            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
        xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
        lxAttachedEffects.Add(xefPowerBalls);
        if (!bMeIsMe)
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xTargetEffect.xRenderComponent);
        }
        // This forward placement is replaced after the probe below, but it gives the marker a
        // transform that the colliders can share.
        xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20f);
        xTargetEffect.xRenderComponent.xTransform = xTargetEffect.xTransform;
        // Sharing the marker's transform keeps this collider on the marker as Update moves it;
        // layer mask 0 plus special-only receiving limits it to static outline hits.
        colCheckCollider = new SphereCollider(12, new Vector2(0f, 0f), xTargetEffect.xTransform, 0f, xTargetEffect); colCheckCollider.ibitLayers = 0;
        Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colCheckCollider);
        Program.game.xCollisionMaster.RegisterHitboxCollider(colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept);
        colCheckCollider.bReceiveSpecialOnly = true;
        colCheckCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
        // Probe forward from the owner in 4-unit steps until static spell-target geometry is hit.
        // With range 15 the loop runs while i < 3.75, i.e. at most four checks at 0, 4, 8 and 12,
        // so an unobstructed probe ends 16 units out.
        float TEST_fRayRange = 15f;
        Vector2 v2DirInNormalisedFloats = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
        Vector2 v2StartPosHelper = xOwnerView.xEntity.xTransform.v2Pos;
        SphereCollider scRayCollider = new SphereCollider(1f, v2StartPosHelper, 1f, null);
        scRayCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
        float fLocalStep = 4f;
        int iLocalCounter;

        for (iLocalCounter = 0; iLocalCounter < (TEST_fRayRange / fLocalStep); iLocalCounter++)
        {
            if (Program.game._CollisionMaster_CheckVsStatic_SpellTarget(scRayCollider))
            {
                break;
            }
            scRayCollider.xLocalTransform.v2Pos += v2DirInNormalisedFloats * fLocalStep;
        }
        Vector2 v2Final = scRayCollider.xLocalTransform.v2Pos;
        xTargetEffect.xTransform.SetBoth(v2Final);

        TransformComponent xTransform2 = new TransformComponent(xTargetEffect.xTransform.v2Pos);
        // Smaller collider on its own transform that follows the marker only because Update copies
        // the marker position into it each update.
        colCheckColliderAdjusted = new SphereCollider(6, new Vector2(0f, 0f), xTransform2, 0f, new IEntity());
        colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(new int[] { (int)Collider.ColliderLayers.BlockPlayerEnemyProjectile });
        Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colCheckColliderAdjusted);

        colHeightMan = new SphereCollider(12, new Vector2(0f, 0f), xTargetEffect.xTransform, 0f, xTargetEffect); 
        colHeightMan.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
        Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept);

        // Null-texture sorted component on the marker's transform, taking the owner's virtual
        // height, so the marker takes part in height re-sorting without drawing anything visible.
        rcTroll = new StaticRenderComponent(RenderMaster.txNullTex);
        rcTroll.xTransform = xTargetEffect.xTransform;
        rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
        rcTroll.bReSortHeight = true;
        Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcTroll);

        Program.game.xSoundSystem.PlayCue("frosty_idle04",
            xOwnerView.xEntity.xTransform);
        v2LastPos = xTargetEffect.xTransform.v2Pos;

        // Make an initial pick so the guide line has a target on the first frame.
        xSelectedEnemy = FindEnemy(true);
        if (xOwnerView == CAS.LocalPlayer)
        {
            rcDelegate = new DelegateRenderComponent(RenderInterface);
            Program.game.xRenderMaster.RegisterAboveSorted(rcDelegate);
        }
    }
    public override void EnterNewLevel(int iLevel, bool bSend)
    {
        base.EnterNewLevel(iLevel, bSend);
    }

    /// <summary>
    /// Server side of Release: 100 carries the enemy id as a float; an id not in the enemy table or
    /// a 101 request both release with no target.
    /// </summary>
    public override void RequestFromClient(byte byInstructionID, params float[] afParams)
    {
        if (byInstructionID == 100)
        {
            ushort usID = (ushort)afParams[0];
            if (Program.game.dixEnemyList.ContainsKey(usID))
            {
                xSelectedEnemy = Program.game.dixEnemyList[usID];
                Release();
            }
            else
            {
                xSelectedEnemy = null;
                Release();
            }
        }
        else if (byInstructionID == 101)
        {
            xSelectedEnemy = null;
            Release();
        }
    }

    public override void Update()
    {
        // bReleaseHammer forces a release from within the update; once a cast is underway the
        // marker no longer follows input.
        base.Update();
        if (bReleaseHammer) { Release(); }
        if (bInCast) { return; }

        // Each held direction moves the marker 3 + modifier units per update on its axis, so
        // diagonals move on both axes at once.
        float fSPEED_OF_MOVEMENT = 3f + fChargeSpeedModifier;

        if (xOwnerView.xEntity.xInput.bMoveRight) { xTargetEffect.xTransform.v2Pos.X += fSPEED_OF_MOVEMENT; }
        if (xOwnerView.xEntity.xInput.bMoveLeft) { xTargetEffect.xTransform.v2Pos.X -= fSPEED_OF_MOVEMENT; }
        if (xOwnerView.xEntity.xInput.bMoveUp) { xTargetEffect.xTransform.v2Pos.Y -= fSPEED_OF_MOVEMENT; }
        if (xOwnerView.xEntity.xInput.bMoveDown) { xTargetEffect.xTransform.v2Pos.Y += fSPEED_OF_MOVEMENT; }

        float fDist = Vector2.Distance(xTargetEffect.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);
        // Clamp to fMaxRange along the same bearing, e.g. with range 100 a marker 150 units east
        // of the owner is pulled back to 100 units east.
        if (fDist > fMaxRange)
        {
            Vector2 v2Pos = Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos) * fMaxRange + xOwnerView.xEntity.xTransform.v2Pos;
            xTargetEffect.xTransform.v2Pos = v2Pos;
        }

        iNetworkCounter++;

        if (fFlashGrade > 0f)
        {
            fFlashGrade -= 0.05f;
            xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
            xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            if (fFlashGrade <= 0f)
            {
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        if (xOwnerView.xEntity.iSubsequentBlinkCasts == 0 && xTargetEffect.xRenderComponent.AsAnimated().iActiveAnimation > 1)
        { xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying); }

        colCheckColliderAdjusted.xMountTransform.v2Pos = xTargetEffect.xTransform.v2Pos;
        // Only a real move updates the direction, which avoids normalising a zero vector when the
        // marker is still.
        if (v2LastPos != xTargetEffect.xTransform.v2Pos)
        {
            v2MoveDir = Utility.Normalize(xTargetEffect.xTransform.v2Pos - v2LastPos);
            v2LastPos = xTargetEffect.xTransform.v2Pos;
        }
        Enemy xNewEnemy;

        // The selection follows whatever is nearest this update; when nothing qualifies it becomes
        // null, so a release then sends request 101.
        xNewEnemy = FindEnemy(xSelectedEnemy == null);

        if (xNewEnemy != null)
        {
            xSelectedEnemy = xNewEnemy;
        }
        else
        {
            xSelectedEnemy = null;
        }
    }




    /// <summary>
    /// Returns the eligible enemy nearest the marker, or a worm's parent when one of its segments
    /// is nearer; also sets or clears the worm override fields as a side effect. The argument is
    /// not read.
    /// </summary>
    public Enemy FindEnemy(bool bTakeAnything)
    {
        List<Enemy> lxAtStart = Program.game.xEntityMaster.lxActiveEnemies;

        // Create a new list to properly sort enemies by distance to xTargetEffect.xTransform.v2Pos
        List<Enemy> lxFinal = new List<Enemy>();
        Dictionary<Enemy, float> dix = new Dictionary<Enemy, float>();
        float fNewDistance;
        int iLocalIndex;
        // An enemy is skipped if it is untargetable, in stasis, defeated or at 0 HP, has no
        // hitbox, or is stasis-immune. It is also skipped if its first hitbox is inactive without
        // the stasis exemption, or if it is over fMaxRange + 100 from the marker or over 300 from
        // the owner.
        foreach (var A in lxAtStart)
        {
            // Untargetable enemies cant' be targeted, period!

            // Twilight-only untargtable enemies cannot be targeted unless
            // you are in twilight mode.
            if (A.xBaseStats.bUntargetableForNonTwilight && !this.xOwnerView.xEntity.bInTwilightMode)
            {
                continue;
            }
            if (A.xBaseStats.bUntargetable == true || A.bInStasis == true
                || A.bDefeated == true
                || A.xBaseStats.iHP <= 0)
            {
                continue;
            }
            if (A.xCollisionComponent.lxHitboxColliders.Count == 0)
            {
                continue;
            }
            // Intangible enemies can only be targeted if bCanStasisDespiteUntargetable is true.
            if (!A.xCollisionComponent.lxHitboxColliders[0].bIsActive
                && !A.xBaseStats.bCanStasisDespiteUntargetable)
            {
                continue;
            }
            if (A.xBaseStats.bStasisImmune == true)
            {
                continue;
            }
            if (Vector2.Distance(A.xTransform.v2Pos, xTargetEffect.xTransform.v2Pos) > fMaxRange + 100f)
            {
                continue;
            }
            if (Vector2.Distance(A.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) > 300f)
            {
                continue;
            }
            fNewDistance = Vector2.Distance(A.xTransform.v2Pos, xTargetEffect.xTransform.v2Pos); dix[A] = fNewDistance;

            // Insertion sort by marker distance: the new enemy goes before the first strictly
            // farther one, so ties keep list order; e.g. distances 10 and 30 then 20 gives 10, 20,
            // 30.
            iLocalIndex = lxFinal.Count;
            for (int i = 0; i < lxFinal.Count; i++)
            {
                if (dix[lxFinal[i]] > fNewDistance)
                {
                    iLocalIndex = i;
                    break;
                }
            }
            lxFinal.Insert(iLocalIndex, A);
        }
        lxAtStart = lxFinal;

        // Giant worm tail and _EnemySpells_GiantWormOstkrok instances compete with the nearest
        // regular enemy, or with a 1000-unit cap when none qualify. A nearer segment puts its
        // parent worm at the front and records the segment's transform for the guide line.
        if (Behaviours.GiantThornWormAI.TotalWorms > 0)
        {
            float fLowest = 1000f; ISpellInstance xInstance = null;
            if (lxAtStart.Count > 0)
            {
                fLowest = dix[lxAtStart[0]];
            }
            foreach (var A in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (A is _EnemySpells_GiantWormTail)
                {
                    float fDistance = Vector2.Distance(A.xTransform.v2Pos, xTargetEffect.xTransform.v2Pos);
                    if (fDistance < fLowest)
                    {
                        fLowest = fDistance;
                        xInstance = A;
                    }
                }
                else if (A is _EnemySpells_GiantWormOstkrok)
                {
                    float fDistance = Vector2.Distance(A.xTransform.v2Pos, xTargetEffect.xTransform.v2Pos);
                    if (fDistance < fLowest)
                    {
                        fLowest = fDistance;
                        xInstance = A;
                    }
                }
            }
            if (xInstance != null)
            {
                xOverrideTarget = xInstance.xTransform;
                if (xInstance is _EnemySpells_GiantWormOstkrok)
                {
                    // The icon sits 40 units above this segment type and 60 above a tail segment.
                    v2OverrideIndicatorPosition = xOverrideTarget.v2Pos + new Vector2(0f, -40f);
                    lxAtStart.Insert(0, (xInstance as _EnemySpells_GiantWormOstkrok).xParentWorm);
                }
                else
                {
                    v2OverrideIndicatorPosition = xOverrideTarget.v2Pos + new Vector2(0f, -60f);
                    lxAtStart.Insert(0, (xInstance as _EnemySpells_GiantWormTail).xParentWorm);
                }
            }
            else
            {
                xOverrideTarget = null;
                v2OverrideIndicatorPosition = Vector2.Zero;
            }
        }
        else
        {
            xOverrideTarget = null;
            v2OverrideIndicatorPosition = Vector2.Zero;
        }

        if (lxAtStart.Count == 0)
        {
            return null;
        }
        return lxAtStart[0];
    }

    /// <summary>
    /// Draws only for the local player while a target exists: a line of 2x2 dots from the marker to
    /// the target, and the pre-mark icon at 40% opacity.
    /// </summary>
    public void RenderInterface(SpriteBatch spriteBatch)
    {
        if(xSelectedEnemy == null) { return; }
        TransformComponent xTransformToLocateAt = xSelectedEnemy.xTransform;
        if(xOverrideTarget != null) { xTransformToLocateAt = xOverrideTarget; }
        float fFrequency = 8f;
        int iPoints = 5;
        // The frame count modulo 5 gives a phase of 0, 0.2, 0.4, 0.6 or 0.8 that shifts every dot
        // forward, so the dots appear to crawl toward the target. At a distance of 50 there are 6
        // dots.
        int iCounter = (int)(((Program.game.xStateMaster.iInGameFrameUpdates) % iPoints));
        float fCounter = iCounter / (float)iPoints;
        int iCountMax = (int)(Vector2.Distance(xTargetEffect.xTransform.v2Pos, xTransformToLocateAt.v2Pos) / fFrequency);
        Vector2 v2Normal = Utility.Normalize(xTransformToLocateAt.v2Pos - xTargetEffect.xTransform.v2Pos);
        for(int i = 0; i < iCountMax; i++)
        {
            Vector2 v2Position = xTargetEffect.xTransform.v2Pos + v2Normal * (i + fCounter) * fFrequency;
            // This value goes into Draw's scale argument, so the first dot grows in during the
            // first half of the cycle and the last dot shrinks away in the second half.
            float fLocalAlpha = 1f;
            if(i == 0 && fCounter < 0.5f)
            {
                fLocalAlpha = fCounter / 0.5f;
            }
            else if(i == iCountMax - 1 && fCounter > 0.5f)
            {
                fLocalAlpha = 1f - (fCounter - 0.5f) / 0.5f;
            }
            spriteBatch.Draw(RenderMaster.txNoTex, Utility.Vector2_ToInts(v2Position - CAS.Camera.v2TopLeft), 
                new Rectangle(0, 0, 2, 2), Color.White, 0f, new Vector2(1f, 1f), fLocalAlpha, SpriteEffects.None, 0f);
        }

        // Without a worm override the icon is placed at the enemy's X and 10 units above its
        // damage-number height.
        if(v2OverrideIndicatorPosition == Vector2.Zero)
        {
            spriteBatch.Draw(_Spells_DeathMarkInstance.txPreIcon,
            Utility.Vector2_ToInts(new Vector2(xSelectedEnemy.xTransform.v2Pos.X, xSelectedEnemy.v2DamageNumberPos.Y - 10f) - CAS.Camera.v2TopLeft),
            null, Color.White * 0.4f, 0f, new Vector2(15f, 45f), 1f, SpriteEffects.None, 0f);
        }
        else
        {
            spriteBatch.Draw(_Spells_DeathMarkInstance.txPreIcon,
            Utility.Vector2_ToInts(v2OverrideIndicatorPosition - CAS.Camera.v2TopLeft),
            null, Color.White * 0.4f, 0f, new Vector2(15f, 45f), 1f, SpriteEffects.None, 0f);
        }
        

    }

    /// <summary>
    /// Instruction 1 releases only on the authoritative or local side; instruction 2 mirrors a
    /// level change on remote copies without sending it again.
    /// </summary>
    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
        base.InstructionsFromServer(byInstructionID, afParams);

        if (byInstructionID == 1)
        {
            if (bLocalOrServer == true)
            {
                Release();
            }
        }
        else if (byInstructionID == 2)
        {
            if (bLocalOrServer == false)
            {
                EnterNewLevel((int)afParams[0], bSend: false);
            }
        }

    }
    /// <summary>
    /// Removes the three colliders and the placeholder render component created in Enter; the
    /// delegate exists only for the local player.
    /// </summary>
    public override void Abort()
    {
        Program.GetTheGame().xCollisionMaster.UnregisterCollider(colCheckCollider);
        Program.GetTheGame().xCollisionMaster.UnregisterCollider(colHeightMan);
        Program.GetTheGame().xCollisionMaster.UnregisterCollider(colCheckColliderAdjusted);
        Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(rcTroll);
        if (rcDelegate != null)
        {
            rcDelegate.Unregister();
        }
        base.Abort();
    }
    public override void Detach()
    {
        base.Detach();
        // The colour is restored only if it still holds the flash colour, so a colour set by
        // something else is left alone.
        if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
        {
            xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
            xOwnerView.xEntity.xRenderComponent.ClearEffect();
        }
    }
    public override void Release()
    {
        // Guards against double release, since both Update and network instructions can call this.
        if(bCasted == true || bInCast == true) { return; }

        base.Release();

        if (xSelectedEnemy != null)
        {
            // The enemy id travels as a float and RequestFromClient casts it back to ushort.
            SendServerRequest(100, SoG.SequenceChannel.Input_2, new float[] { xSelectedEnemy.iID });

            // Animation 900 + facing plays the cast pose; with no target the entity returns to its
            // plain facing animation and the charge is cancelled.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection));
        }
        else
        {
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection);

            SendServerRequest(101, SoG.SequenceChannel.Input_2, new float[] { });
        }
        // Releasing always ends the targeting phase, whether or not an enemy was picked.
        Abort();
    }

    public override void OnAnimationCallback(AnimationInstruction xIns)
    {
        return;
    }

    public override void ExecuteSpellCallback()
    {
        // Set before the role check so that Release also ignores later calls on clients.
        bCasted = true;
        if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
        {
            return;
        }

        if (xSelectedEnemy == null)
        {
            return;
        }

        // An existing mark whose detonation counter is still 0 is detonated first, so the enemy
        // does not carry two live marks.
        _Spells_DeathMarkInstance previousMark = _Spells_DeathMarkInstance.GetActiveInstanceOfEnemy(xSelectedEnemy);
        if (previousMark != null)
        {
            if(previousMark.iDetonationCounter == 0)
            {
                previousMark.Detonate();
            }
        }

        xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

        int iLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_DeathMark);

        // Damage is (ATK+MATK) times a base percent plus (ATK+MATK) times a per-level percent
        // times the skill level, with each part truncated. For example, ATK 30 and MATK 20 with a
        // 100% base, 10% per level and level 3 gives 50 + 15 = 65.
        int iAmount = (int)((xOwnerView.xEntity.xBaseStats.iATK + xOwnerView.xEntity.xBaseStats.iMATK) *
            (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase) / 100f));
        iAmount += (int)((xOwnerView.xEntity.xBaseStats.iATK + xOwnerView.xEntity.xBaseStats.iMATK) *
            (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel) / 100f) * iLevel);

        // The amount, enemy id and level go both into the spawn parameters and into the instance
        // fields before Spawn is called.
        _Spells_DeathMarkInstance xInstance
        = (_Spells_DeathMarkInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Support_DeathMark, xOwnerView.xEntity, xSelectedEnemy.xTransform.v2Pos, true,
                new float[] { iAmount, xSelectedEnemy.iID, iLevel });
        xInstance.iMaxAmount = iAmount;
        xInstance.xEnemy = xSelectedEnemy;
        xInstance.iPowerLevel = iLevel;
        xInstance.Spawn();
    }


}
