/*
 * Puts a mark on one enemy that stores part of the HP the enemy loses, then deals the stored total
 * as a single hit when the mark runs out or when the stored hit would kill. Init or
 * CreateArbitrary binds the enemy and calls Spawn, which creates the blade, pre-blade and meter
 * effects. Update runs once per frame and does the work: it tracks HP drops, runs the timers,
 * animates, and starts detonation or execution. Execute and Detonate run on the host and are
 * mirrored to clients through server instructions 2 and 0, while FadeAway uses instruction 1.
 * OnDestroy marks whatever effects remain for removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG;

/// <summary>
/// Spell instance state shared by Spawn, Update, Detonate and OnDestroy. Timers count frames, and
/// durations read in seconds are multiplied by 60.
/// </summary>
public class _Spells_DeathMarkInstance : ISpellInstance
{
    /// <summary>
    /// Target enemy. Every visual effect follows its transform, directly or through xBlade.
    /// </summary>
    public Enemy                    xEnemy;
    /// <summary>
    /// Counts frames only after iPreCounter has reached zero, so the mark's duration starts when
    /// the pre-phase ends or when damage is first absorbed.
    /// </summary>
    public int                      iExistTimer;
    /// <summary>
    /// Damage stored so far. Detonate caps it at iMaxAmount unless it is raised to the execution
    /// value.
    /// </summary>
    public float                    fAccumulatedDamage;
    /// <summary>
    /// HP as seen at the end of the previous Update. A lower value this frame counts as damage to
    /// absorb.
    /// </summary>
    public int                      iEnemyHPLastFrame;
    public int                      iEnemyShieldHPLastFrame;
    /// <summary>
    /// Zero while idle. Detonate sets it to 1, and Update then advances it one step per frame until
    /// step 8 deals the damage.
    /// </summary>
    public int                      iDetonationCounter;
    public float                    fDownDistancePerTick;
    /// <summary>
    /// Extra vertical render offset for the blade above the enemy's damage-number point. It starts
    /// at -10 and changes only during detonation.
    /// </summary>
    public float                    fAddYOffset;
    public SortedAnimated           xFlames;
    public SortedAnimated           xPreBlade;
    public SortedAnimated           xBlade;
    public SortedAnimated           xMeter;
    public SortedAnimated           xShine;
    public int                      iMaxAmount;
    public int                      iTimesHit;
    public int                      iPreCounter;
    /// <summary>
    /// Frames left of the shaking red hit reaction on the blade. Zero means the blade shows
    /// normally.
    /// </summary>
    public int                      iRenderAsRed;
    /// <summary>
    /// Zero until the meter first fills. It then counts frames, and the flames appear at 5.
    /// </summary>
    private int                     iFlameAppearCounter;
    public SortedAnimated           xDetonationEffect;
    private int                     iNextFlash;
    /// <summary>
    /// Set once by Execute. It blocks a second Execute and picks the execution animation and skull
    /// effect in Detonate.
    /// </summary>
    private bool                    bInExecute;
    /// <summary>
    /// Set near the end of the duration or by Execute. It stops new flames, red reactions and the
    /// pre-blade fade.
    /// </summary>
    private bool                    bInEnd;
    /// <summary>
    /// Number of lightning conduits that Recall spawns, set by Detonate when the owner wears the
    /// matching badge.
    /// </summary>
    private int                     iRecalledForConduit;
    public float                    fMoveUpMultiplier = 1;

    public static Texture2D txPreIcon;

    /// <summary>
    /// Loads the shared pre-indicator texture into the static field. Call it before any code reads
    /// txPreIcon.
    /// </summary>
    public static void LoadTextures(ContentManager Content)
    {
        _Spells_DeathMarkInstance.txPreIcon = Content.Load<Texture2D>("Sprites/Spells/Death Mark/PreIndicator");
    }

    /// <summary>
    /// Scans the active spell instances and returns the first Death Mark bound to the given enemy,
    /// or null when there is none.
    /// </summary>
    public static _Spells_DeathMarkInstance GetActiveInstanceOfEnemy(Enemy xEnemy)
    {
        _Spells_DeathMarkInstance xInst = null;
        foreach (ISpellInstance xISpellInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
        {
            if (xISpellInst is _Spells_DeathMarkInstance)
            {
                _Spells_DeathMarkInstance xDeathMarkInst = xISpellInst as _Spells_DeathMarkInstance;
                if (xDeathMarkInst.xEnemy == xEnemy)
                {
                    return xDeathMarkInst;
                }
            }
        }
        return xInst;
    }

    /// <summary>
    /// Runs after Detonate has queued this instance on the recall list. It spawns one conduit for
    /// the owning player per stored count, then clears the count so a repeated call spawns nothing.
    /// </summary>
    public override void Recall()
    {
        if (iRecalledForConduit > 0)
        {
            for (int i = 0; i < iRecalledForConduit; i++)
            {
                _Spells_BadgeLightningConduit.SpawnArbitrary((xSpellOwner as PlayerEntity).Owner, 240);
            }
            iRecalledForConduit = 0;
        }
    }

    /// <summary>
    /// The init floats are read as [0] maximum stored damage, [1] target enemy id, [2] power level.
    /// If the id is not in the enemy list, the instance is flagged for destruction without creating
    /// any effects.
    /// </summary>
    public override void Init(InMessage msg, params float[] p_afInitFloats)
    {
        iMaxAmount = (int)p_afInitFloats[0];
        ushort iTargetID = (ushort)p_afInitFloats[1];
        iPowerLevel = (int)p_afInitFloats[2];
        if (Program.game.dixEnemyList.ContainsKey(iTargetID) == true)
        {
            xEnemy = Program.game.dixEnemyList[iTargetID];
            Spawn();
            return;
        }
        bToBeDestroyed = true;
    }

    /// <summary>
    /// Creates the three effects and sets the starting counters. It needs xEnemy and iMaxAmount set
    /// first, because it reads the enemy's stats and RefreshMeter divides by iMaxAmount.
    /// </summary>
    public void Spawn()
    {
        Program.game.xSoundSystem.PlayCue("DeathMarkAppear", xEnemy.xTransform);
        // Clears the enemy's pending blade damage so that damage from before the mark existed is
        // not absorbed in the first Update.
        xEnemy.xBaseStats.iDamageForReapersBlade = 0;
        // Converts the configured seconds into frames at 60 per second.
        iPreCounter = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxTimeBeforeCountStartsInSeconds) * 60);
        iEnemyShieldHPLastFrame = xEnemy.xBaseStats.iShieldHP;
        iEnemyHPLastFrame = GetEnemyHP();
        xBlade = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkAnimations, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
        xBlade.xRenderComponent.xTransform = xBlade.xTransform = xEnemy.xTransform;
        fAddYOffset = -10;
        // The offset is relative to the enemy's position, so a negative value places the blade
        // above the enemy.
        xBlade.xRenderComponent.v2OffsetRenderPos.Y = xEnemy.v2DamageNumberPos.Y + fAddYOffset - xEnemy.xTransform.v2Pos.Y;
        // When the blade sits less than 45 pixels above the enemy, the multiplier is derived from
        // the shortfall. For example, an offset of -27 gives (45 - 27) / 9 = 2, while -40 gives 5
        // / 9, which is raised to the minimum of 1.
        if (-xBlade.xRenderComponent.v2OffsetRenderPos.Y < 45)
        {
            int iAddOff = (int)(45 + xBlade.xRenderComponent.v2OffsetRenderPos.Y);
            fMoveUpMultiplier = iAddOff / 9.0f;
            if (fMoveUpMultiplier < 1)
            {
                fMoveUpMultiplier = 1;
            }
        }
        xPreBlade = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkAnimations, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
        xPreBlade.xRenderComponent.xTransform = xBlade.xTransform = xEnemy.xTransform;
        xPreBlade.xRenderComponent.v2OffsetRenderPos.Y = xEnemy.v2DamageNumberPos.Y + fAddYOffset - xEnemy.xTransform.v2Pos.Y;
        xPreBlade.xRenderComponent.AsAnimated().SwitchAnimation(10);
        // The meter is created at an off-screen position. Update moves it onto the blade's
        // transform on the next frame.
        xMeter = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100, -100), SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkAnimations, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
        xMeter.xRenderComponent.v2OffsetRenderPos.Y = xBlade.xRenderComponent.v2OffsetRenderPos.Y;
        xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
        RefreshMeter();
        xMeter.xRenderComponent.AsAnimated().GetCurrentAnimation().UpdateRecCurrentFrame();
    }

    /// <summary>
    /// Sets the meter fill to whichever is larger: the stored fraction of the maximum, or 95% of
    /// the fraction of current HP that an execution would remove. Both are capped at 1. The
    /// division by HP is done in float, so zero HP does not throw.
    /// </summary>
    private void RefreshMeter()
    {
        float fMeter = Math.Min(fAccumulatedDamage / iMaxAmount, 1);
        float fExecutionDamage;
        if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT) / 100.0f);
        }
        else
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT) / 100.0f);
        }
        float fExecution = Math.Min(fExecutionDamage / GetEnemyHP(), 1);
        fExecution *= 0.95f;
        if (fExecution > fMeter)
        {
            fMeter = fExecution;
        }
        // Converts the fill to 0..22 rows, which grow upward from the bottom of animations 2 and
        // 3. For example, storing 50 of 200 gives 0.25, so 5 rows, a Y offset of 39 and a height
        // of 6.
        int iMeter = (int)(fMeter * 22);
        xMeter.xRenderComponent.AsAnimated().dixAnimations[2].iOffsetYOverride = 44 - iMeter;
        xMeter.xRenderComponent.AsAnimated().dixAnimations[2].iCellRenderHeight = 1 + iMeter;
        xMeter.xRenderComponent.AsAnimated().dixAnimations[3].iOffsetYOverride = 44 - iMeter;
        xMeter.xRenderComponent.AsAnimated().dixAnimations[3].iCellRenderHeight = 1 + iMeter;
    }

    /// <summary>
    /// Clients run the same per-frame logic. The host-only steps inside Update are guarded by
    /// NetworkRole checks.
    /// </summary>
    public override void ClientUpdate()
    {
        base.ClientUpdate();
        Update();
    }

    /// <summary>
    /// Triggered when the execution damage would kill. It sets bInEnd together with bInExecute so
    /// the end-of-duration effects cannot start. Clients only play the sound and wait for
    /// instruction 0 from the host's Detonate.
    /// </summary>
    public void Execute()
    {
        if (bInExecute == true)
        {
            return;
        }
        bInExecute = true;
        bInEnd = true;
        Program.game.xSoundSystem.PlayCue("DeathMarkTriggeredFast", xBlade.xTransform.v2Pos);
        SendClientInstruction(2);
        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
        {
            Detonate();
        }
    }

    /// <summary>
    /// Settles the final damage and starts the detonation sequence, or fades out when nothing was
    /// stored. On clients, fAccumulatedDamage has already been set from instruction 0 before this
    /// runs.
    /// </summary>
    public void Detonate()
    {
        // Clears any red hit reaction first so that the drop animation starts from the normal
        // blade state.
        if (iRenderAsRed > 0)
        {
            xBlade.xRenderComponent.v2OffsetRenderPos.X = 0;
            xBlade.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
        }
        iRenderAsRed = 0;
        float fExecutionDamage;
        if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT) / 100.0f);
        }
        else
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT) / 100.0f);
        }
        // On the host, with no shield left and an execution that covers the remaining HP, the
        // stored amount becomes the execution value and may exceed iMaxAmount. Otherwise it is
        // capped. A shielded enemy can therefore trigger Execute yet still take only the capped
        // amount.
        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xEnemy.xBaseStats.iShieldHP <= 0 && fExecutionDamage >= GetEnemyHP())
        {
            fAccumulatedDamage = fExecutionDamage;
        }
        else if (fAccumulatedDamage > iMaxAmount)
        {
            fAccumulatedDamage = iMaxAmount;
        }
        if (fAccumulatedDamage > 0)
        {
            Program.game.xSoundSystem.PlayCue("DeathMarkTriggeredNormal", xBlade.xTransform);
            // Splits the blade's height above the 45-pixel line into sixths. For example, an
            // offset of -30 gives 15 / 6 = 2.5 per detonation frame. A blade lower than that line
            // gives 0.
            fDownDistancePerTick = (xBlade.xRenderComponent.v2OffsetRenderPos.Y + 45) / 6;
            if (fDownDistancePerTick <= 0)
            {
                fDownDistancePerTick = 0;
            }
            iDetonationCounter = 1;
            // The meter is removed as soon as detonation starts, but the blade stays until Update
            // finishes step 8.
            xMeter.bToBeDestroyed = true;
            if (bInExecute == false)
            {
                xBlade.xRenderComponent.AsAnimated().SwitchAnimation(7);
            }
            else
            {
                xBlade.xRenderComponent.AsAnimated().SwitchAnimation(13);
            }
            Program.game.xSoundSystem.PlayCue("FlurryStab02", xEnemy.xTransform.v2Pos);
            Program.game.xSoundSystem.PlayCue("ZhamlaBattle_Jump", xEnemy.xTransform.v2Pos);
            if (bInExecute == true)
            {
                IEffect xD = Program.game._EffectMaster_AddEffect(new SortedAnimated(xBlade.xRenderComponent.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkSkull, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xD.xRenderComponent.xTransform = xBlade.xTransform;
                xD.xRenderComponent.fVirtualHeight = xBlade.xRenderComponent.fVirtualHeight + 5;
                xD.xRenderComponent.v2OffsetRenderPos = xBlade.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -24);
            }
            PlayerEntity xOwnerEntity = xSpellOwner as PlayerEntity;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xOwnerEntity != null)
            {
                if (xOwnerEntity.Owner.xEquipment.HasBadge(PinCodex.PinType.DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore))
                {
                    if (bInExecute == true)
                    {
                        iRecalledForConduit = 3;
                    }
                    else
                    {
                        iRecalledForConduit = 1;
                    }
                    // The instance is placed on the entity master's recall list so that Recall
                    // later spawns 3 conduits for an execution or 1 otherwise.
                    Program.game.xEntityMaster.lxToRecall.Add(this);
                }
            }
        }
        else
        {
            // With nothing stored, the blade fades out over 20 frames and the instance ends
            // without dealing damage.
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBlade.xRenderComponent, 20, xBlade, 1, 0));
            bToBeDestroyed = true;
        }
        // Sent on every path, including the empty one, so clients run Detonate with the host's
        // final amount.
        SendClientInstruction(0, fAccumulatedDamage);
    }

    /// <summary>
    /// Places a power-level-3 mark on the chosen enemy for the given player. Any existing mark on
    /// that enemy that has not started detonating is detonated first, so the old mark's stored
    /// damage is released before the new mark replaces it.
    /// </summary>
    public static _Spells_DeathMarkInstance CreateArbitrary(Enemy xSelectedEnemy, PlayerView xOwner)
    {
        _Spells_DeathMarkInstance xActiveInstance = GetActiveInstanceOfEnemy(xSelectedEnemy);
        if (xActiveInstance != null)
        {
            if (xActiveInstance.iDetonationCounter == 0)
            {
                xActiveInstance.Detonate();
            }
        }
        int iPowerLevel = 3;
        // The maximum equals the base percentage of ATK + MATK plus twice the per-level
        // percentage. For example, ATK + MATK = 100 with 50% base and 10% per level gives 50 + 20
        // = 70.
        int iBaseAmount = (int)((xOwner.xEntity.xBaseStats.iATK + xOwner.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase) / 100.0f));
        iBaseAmount += (int)((xOwner.xEntity.xBaseStats.iATK + xOwner.xEntity.xBaseStats.iMATK) * ((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel) / 100.0f) * 2));
        _Spells_DeathMarkInstance xInst = (_Spells_DeathMarkInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_SpecialCast_DeathMark, xOwner.xEntity, xSelectedEnemy.xTransform.v2Pos, true, iBaseAmount, xSelectedEnemy.iID, iPowerLevel);
        // The fields are assigned here and Spawn is called directly, instead of going through
        // Init.
        xInst.iMaxAmount = iBaseAmount;
        xInst.xEnemy = xSelectedEnemy;
        xInst.iPowerLevel = iPowerLevel;
        xInst.Spawn();
        return xInst;
    }

    /// <summary>
    /// Mirrors host actions on clients: 0 detonates with the sent amount, truncated to a whole
    /// number; 1 fades away; 2 executes. Any other id is ignored.
    /// </summary>
    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
        if (byInstructionID == 0)
        {
            fAccumulatedDamage = (int)afParams[0];
            Detonate();
            return;
        }
        if (byInstructionID == 1)
        {
            FadeAway();
            return;
        }
        if (byInstructionID == 2)
        {
            Execute();
            return;
        }
    }

    /// <summary>
    /// Per-frame logic in this order: stasis freeze, following the target, red reaction, flames,
    /// syncing the attached effects, the detonation steps, timers, damage absorption, execution
    /// check, and expiry. The HP snapshot is taken last so that the next frame compares against
    /// this frame's final state.
    /// </summary>
    public override void Update()
    {
        if (bToBeDestroyed == true)
        {
            return;
        }
        // While the enemy is in stasis, the effects turn gray and the rest of Update is skipped,
        // so timers and absorption pause as well.
        if (xEnemy.bInStasis == true)
        {
            xBlade.xRenderComponent.cColor = Color.Gray;
            xMeter.xRenderComponent.cColor = Color.Gray;
            if (xFlames != null)
            {
                xFlames.xRenderComponent.cColor = Color.Gray;
            }
            return;
        }
        else
        {
            // White is restored only when the blade is still gray, so any other tint is left
            // alone.
            if (xBlade.xRenderComponent.cColor == Color.Gray)
            {
                xBlade.xRenderComponent.cColor = Color.White;
                xMeter.xRenderComponent.cColor = Color.White;
                if (xFlames != null)
                {
                    xFlames.xRenderComponent.cColor = Color.White;
                }
            }
        }
        xBlade.xRenderComponent.fAlpha = xEnemy.xRenderComponent.fAlpha;
        if (xEnemy.xRenderComponent.GetCurrentAnimation().txTexture == RenderMaster.txNullTex)
        {
            xBlade.xRenderComponent.fAlpha = 0;
        }
        // A giant worm that has become invisible moves the blade onto the tail or Ostkrok instance
        // nearest the local player, searching within 1000 units. If none is found, the blade stays
        // hidden.
        if (xBlade.xRenderComponent.fAlpha == 0 && xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
        {
            float fShortestDist = 1000;
            ISpellInstance xClosest = null;
            foreach (ISpellInstance xInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInst is _EnemySpells_GiantWormTail)
                {
                    float fDist = Vector2.Distance(xInst.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                    if (fDist < fShortestDist)
                    {
                        fShortestDist = fDist;
                        xClosest = xInst;
                    }
                }
                else if (xInst is _EnemySpells_GiantWormOstkrok)
                {
                    float fDist = Vector2.Distance(xInst.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                    if (fDist < fShortestDist)
                    {
                        fShortestDist = fDist;
                        xClosest = xInst;
                    }
                }
            }
            if (xClosest != null)
            {
                xBlade.xRenderComponent.xTransform = xBlade.xTransform = xClosest.xTransform;
                xBlade.xRenderComponent.fAlpha = 1;
            }
        }
        else
        {
            xBlade.xRenderComponent.xTransform = xBlade.xTransform = xEnemy.xTransform;
        }
        // Recomputed every frame, so changes to fAddYOffset during detonation show up on the
        // following frame.
        xBlade.xRenderComponent.v2OffsetRenderPos.Y = xEnemy.v2DamageNumberPos.Y + fAddYOffset - xEnemy.xTransform.v2Pos.Y;
        // Shakes the blade by flipping the X offset each frame: 2 pixels while 5 or more frames
        // remain, then 1. For example, a count of 8 gives three frames at ±2 and four frames at
        // ±1, and the final frame restores animations 0 and 2.
        if (iRenderAsRed > 0)
        {
            iRenderAsRed -= 1;
            if (iRenderAsRed > 0)
            {
                if (xBlade.xRenderComponent.v2OffsetRenderPos.X > 0)
                {
                    xBlade.xRenderComponent.v2OffsetRenderPos.X = -(iRenderAsRed >= 5 ? 2 : 1);
                }
                else
                {
                    xBlade.xRenderComponent.v2OffsetRenderPos.X = iRenderAsRed >= 5 ? 2 : 1;
                }
            }
            else
            {
                xBlade.xRenderComponent.v2OffsetRenderPos.X = 0;
                xBlade.xRenderComponent.AsAnimated().SwitchAnimation(0);
                xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
        }
        // The counter keeps running while the flames are absent. The flames are created at count 5
        // only if the end phase has not begun, and they are placed behind the blade in render
        // order.
        if (xFlames == null && iFlameAppearCounter > 0)
        {
            iFlameAppearCounter += 1;
            if (iFlameAppearCounter == 5 && bInEnd == false)
            {
                xFlames = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkAnimations, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                xFlames.xRenderComponent.AsAnimated().SwitchAnimation(9);
                Program.game.xRenderMaster.MoveAboveSortedBehind(xFlames.xRenderComponent, xBlade.xRenderComponent);
            }
        }
        // The attached effects copy the blade's transform, alpha and offset. Small virtual-height
        // differences keep the flames behind the blade and the shine, meter and pre-blade in front
        // of it.
        if (xFlames != null)
        {
            xFlames.xRenderComponent.xTransform = xFlames.xTransform = xBlade.xTransform;
            xFlames.xRenderComponent.fAlpha = xBlade.xRenderComponent.fAlpha;
            xFlames.xRenderComponent.fVirtualHeight = xBlade.xRenderComponent.fVirtualHeight - 0.4f;
            xFlames.xRenderComponent.v2OffsetRenderPos = xBlade.xRenderComponent.v2OffsetRenderPos;
        }
        if (xShine != null)
        {
            xShine.xRenderComponent.xTransform = xShine.xTransform = xBlade.xTransform;
            xShine.xRenderComponent.fAlpha = xBlade.xRenderComponent.fAlpha;
            xShine.xRenderComponent.fVirtualHeight = xBlade.xRenderComponent.fVirtualHeight + 0.4f;
            xShine.xRenderComponent.v2OffsetRenderPos = xBlade.xRenderComponent.v2OffsetRenderPos;
        }
        xMeter.xRenderComponent.xTransform = xMeter.xTransform = xBlade.xTransform;
        xMeter.xRenderComponent.fAlpha = xBlade.xRenderComponent.fAlpha;
        xMeter.xRenderComponent.fVirtualHeight = xBlade.xRenderComponent.fVirtualHeight + 0.4f;
        // The meter's offset includes its fill offset from RefreshMeter, which lines the bar up
        // with the blade.
        xMeter.xRenderComponent.v2OffsetRenderPos = xBlade.xRenderComponent.v2OffsetRenderPos + new Vector2(0, xMeter.xRenderComponent.AsAnimated().dixAnimations[2].iOffsetYOverride);
        xPreBlade.xRenderComponent.xTransform = xPreBlade.xTransform = xBlade.xTransform;
        // The pre-blade's alpha can only be lowered here, so it never shows more strongly than the
        // blade.
        if (xPreBlade.xRenderComponent.fAlpha > xBlade.xRenderComponent.fAlpha)
        {
            xPreBlade.xRenderComponent.fAlpha = xBlade.xRenderComponent.fAlpha;
        }
        xPreBlade.xRenderComponent.fVirtualHeight = xBlade.xRenderComponent.fVirtualHeight + 1f;
        xPreBlade.xRenderComponent.v2OffsetRenderPos = xBlade.xRenderComponent.v2OffsetRenderPos;
        // Detonation steps 1–8 shift the blade every frame. Step 4 adds an impact effect attached
        // to the enemy and steps 4–7 move the blade back by 2 each. Step 8 applies the damage on
        // the host, launches heart particles and flags destruction. The return skips all timer and
        // absorption logic during this phase.
        if (iDetonationCounter > 0)
        {
            fAddYOffset -= fDownDistancePerTick;
            xPreBlade.xRenderComponent.fAlpha = 0;
            if (iDetonationCounter == 4)
            {
                IEffect xNewEft = Program.game._EffectMaster_AddEffect(new SortedAnimated(xEnemy.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_DeathMarkImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNewEft.xRenderComponent.xTransform = xEnemy.xRenderComponent.xTransform;
                xNewEft.xRenderComponent.v2OffsetRenderPos = xEnemy.xRenderComponent.v2OffsetRenderPos;
                xNewEft.xRenderComponent.v2OffsetRenderPos.Y -= 10;
                xNewEft.fVirtualHeightMod = 3;
                xNewEft.xParentRC = xEnemy.xRenderComponent;
                xDetonationEffect = xNewEft as SortedAnimated;
            }
            if (iDetonationCounter >= 4 && iDetonationCounter < 8)
            {
                fAddYOffset += 2;
            }
            if (iDetonationCounter == 8)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game._Enemy_TakeArbitraryDamage(xEnemy, (int)fAccumulatedDamage, 0, new AttackPhase(this));
                }
                // The particle count is the stored fraction × 5 + 4, plus 4 when the hit exceeds
                // the current HP. For example, a full mark on an enemy that survives gives 9, and
                // a lethal one gives 13.
                int iImpactCount = (int)(((fAccumulatedDamage / iMaxAmount) * 5) + 4);
                if (GetEnemyHP() < fAccumulatedDamage)
                {
                    iImpactCount += 4;
                }
                for (int X = 0; X < iImpactCount; X++)
                {
                    // Each particle is sent upward, turned by a random angle within ±0.2π, with a
                    // speed of 1–3 plus 0.5 per index.
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xEnemy.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, Utility.RotateDirectionVector(new Vector2(0, -1), ((float)CAS.RandomInVisual.NextDouble() * (0.4f) - 0.2f) * MathHelper.Pi) * (1 + ((float)CAS.RandomInVisual.NextDouble() * 2) + (X * 0.5f)), 30, 5, 0.92f, RenderMaster.SubRenderLayer.AboveSorted));
                }
                Program.game.xSoundSystem.PlayCue("ZhamlaBattle_LightningStorm", xEnemy.xTransform.v2Pos);
                if (xDetonationEffect != null)
                {
                    // The impact effect is given its own transform at its current position, so it
                    // no longer follows the enemy after the hit.
                    xDetonationEffect.xRenderComponent.xTransform = new TransformComponent(xDetonationEffect.xRenderComponent.xTransform.v2Pos);
                }
                bToBeDestroyed = true;
            }
            iDetonationCounter += 1;
            return;
        }
        // The duration timer advances only after the pre-phase ends. During the last 10 pre-phase
        // frames the pre-blade fades out linearly, for example reaching alpha 0.5 at 5 frames
        // left.
        if (iPreCounter <= 0)
        {
            iExistTimer += 1;
        }
        else
        {
            iPreCounter -= 1;
            if (iPreCounter < 10 && bInEnd == false)
            {
                float fA = (iPreCounter / (float)10);
                xPreBlade.xRenderComponent.fAlpha = fA;
            }
        }
        int iEndTime = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDurationInSeconds) * 60);
        // The warning window runs from 150 frames before the end through 24 frames before it. The
        // countdown is decremented on every check, and when it runs out while the blade is on
        // animation 0, animation 5 plays. The next flash is 16 frames away during the first 60
        // frames of the window and 6 frames after that.
        if (iExistTimer > iEndTime - 150 && iExistTimer <= iEndTime - 24)
        {
            int iFlashTime = iExistTimer - (iEndTime - 150);
            if (iNextFlash-- <= 0 && xBlade.xRenderComponent.AsAnimated().iActiveAnimation == 0)
            {
                xBlade.xRenderComponent.AsAnimated().SwitchAnimation(5);
                if (iFlashTime < 60)
                {
                    iNextFlash = 16;
                }
                else if (iFlashTime < 30)
                {
                    iNextFlash = 8;
                }
                else
                {
                    iNextFlash = 6;
                }
            }
        }
        // A mark that has stored nothing fades away on the host exactly 60 frames before the end.
        // This relies on the timer advancing by one per frame.
        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iExistTimer == iEndTime - 60 && fAccumulatedDamage <= 0)
        {
            FadeAway();
            return;
        }
        // At 24 frames before the end, the closing animation starts, the red reaction is cleared,
        // and the flames fade out over 12 frames.
        if (iExistTimer == iEndTime - 24)
        {
            if (iRenderAsRed > 0)
            {
                xBlade.xRenderComponent.v2OffsetRenderPos.X = 0;
                xBlade.xRenderComponent.AsAnimated().SwitchAnimation(0);
                xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            iFlameAppearCounter = 0;
            iRenderAsRed = 0;
            xBlade.xRenderComponent.AsAnimated().SwitchAnimation(12);
            bInEnd = true;
            if (xFlames != null)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xFlames.xRenderComponent, 12, 1, 0));
            }
        }
        // During the closing animation, the meter is visible only on rendered frames 2 and 3,
        // raised by 8 and then 10 pixels from its synced position.
        if (bInEnd == true)
        {
            int iA = xBlade.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame;
            if (iA < 2)
            {
                xMeter.xRenderComponent.fAlpha = 0;
            }
            else if (iA == 2)
            {
                xMeter.xRenderComponent.fAlpha = 1;
                xMeter.xRenderComponent.v2OffsetRenderPos.Y -= 8;
            }
            else if (iA == 3)
            {
                xMeter.xRenderComponent.fAlpha = 1;
                xMeter.xRenderComponent.v2OffsetRenderPos.Y -= 10;
            }
            else
            {
                xMeter.xRenderComponent.fAlpha = 0;
            }
        }
        int iCurrentHP = GetEnemyHP();
        // Only HP drops are absorbed, because the snapshot is retaken at the end of Update and
        // healing adds nothing. For example, 20% base plus 10% per level at power 3 gives 0.5, so
        // losing 40 HP stores 20.
        if (iCurrentHP < iEnemyHPLastFrame)
        {
            // Absorb damage
            float fAddOnMultiplier = ((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTBase) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel) * iPowerLevel)) / 100.0f);
            float fDealtDamage = (iEnemyHPLastFrame - iCurrentHP) * fAddOnMultiplier;
            fAccumulatedDamage += fDealtDamage;
            iPreCounter = 0;
            xPreBlade.bToBeDestroyed = true;
            RefreshMeter();
            if (bInEnd == false)
            {
                if (fAccumulatedDamage < iMaxAmount)
                {
                    iRenderAsRed = 8;
                    xBlade.xRenderComponent.AsAnimated().SwitchAnimation(8);
                    xMeter.xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                else
                {
                    // The flame counter is started only once, when the meter first fills. If a red
                    // reaction is still running at that point, it is cancelled.
                    if (iFlameAppearCounter == 0)
                    {
                        iFlameAppearCounter = 1;
                        if (iRenderAsRed > 0)
                        {
                            xBlade.xRenderComponent.v2OffsetRenderPos.X = 0;
                            xBlade.xRenderComponent.AsAnimated().SwitchAnimation(0);
                            xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
                        }
                        iRenderAsRed = 0;
                        xBlade.xRenderComponent.AsAnimated().SwitchAnimation(6);
                    }
                }
            }
        }
        // Pending blade damage stored on the enemy's stats is absorbed at the same rate as HP loss
        // and then cleared so it is counted once. Here the red reaction lasts 4 frames, and a full
        // meter restarts the flame counter, which matters only while no flames exist yet.
        if (xEnemy.xBaseStats.iDamageForReapersBlade > 0)
        {
            float fAddOnMultiplier = ((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTBase) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel) * iPowerLevel)) / 100.0f);
            float fDealtDamage = xEnemy.xBaseStats.iDamageForReapersBlade * fAddOnMultiplier;
            fAccumulatedDamage += fDealtDamage;
            iPreCounter = 0;
            iRenderAsRed = 8;
            xPreBlade.bToBeDestroyed = true;
            RefreshMeter();
            xEnemy.xBaseStats.iDamageForReapersBlade = 0;
            if (bInEnd == false)
            {
                if (fAccumulatedDamage < iMaxAmount)
                {
                    iRenderAsRed = 4;
                    xBlade.xRenderComponent.AsAnimated().SwitchAnimation(8);
                    xMeter.xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                else
                {
                    if (iRenderAsRed > 0)
                    {
                        xBlade.xRenderComponent.v2OffsetRenderPos.X = 0;
                        xBlade.xRenderComponent.AsAnimated().SwitchAnimation(0);
                        xMeter.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                    iFlameAppearCounter = 1;
                    iRenderAsRed = 0;
                    xBlade.xRenderComponent.AsAnimated().SwitchAnimation(6);
                }
            }
        }
        float fExecutionDamage;
        if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT) / 100.0f);
        }
        else
        {
            fExecutionDamage = fAccumulatedDamage * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT) / 100.0f);
        }
        // On the host, execution triggers once the boosted stored damage covers the current HP,
        // unless the enemy opts out. It is checked every frame after absorption.
        if (bInExecute == false && xEnemy.xBaseStats.bDontExecuteWithReapersBlade == false && fExecutionDamage >= GetEnemyHP() && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
        {
            Execute();
        }
        // On reaching the full duration, the host detonates. The detonation steps then take over
        // from the next frame.
        if (iExistTimer >= iEndTime && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
        {
            Detonate();
        }
        iEnemyHPLastFrame = GetEnemyHP();
        iEnemyShieldHPLastFrame = xEnemy.xBaseStats.iShieldHP;
    }

    /// <summary>
    /// Reads HP from the enemy's damage-redirect target when one is set, so absorption and
    /// execution follow the stats that actually lose HP.
    /// </summary>
    public int GetEnemyHP()
    {
        if (xEnemy.xBaseStats.xDealDamageToThisInstead != null)
        {
            return xEnemy.xBaseStats.xDealDamageToThisInstead.iHP;
        }
        return xEnemy.xBaseStats.iHP;
    }

    /// <summary>
    /// Nulls xBlade after starting its disappear animation, so OnDestroy leaves the blade effect
    /// untouched. The early return in Update stops any further use of the nulled field.
    /// </summary>
    public void FadeAway()
    {
        xBlade.xRenderComponent.AsAnimated().SwitchAnimation(11);
        xBlade = null;
        SendClientInstruction(1);
        bToBeDestroyed = true;
        Program.game.xSoundSystem.PlayCue("DeathMarkDisAppear", xEnemy.xTransform);
    }

    /// <summary>
    /// Does nothing. The effects follow the enemy through the transforms assigned in Spawn and
    /// Update.
    /// </summary>
    public override void UpdatePosition()
    {
    }

    /// <summary>
    /// Flags the meter, pre-blade, flames and blade for removal, skipping any field that is null.
    /// </summary>
    public override void OnDestroy()
    {
        if (xMeter != null)
        {
            xMeter.bToBeDestroyed = true;
        }
        if (xPreBlade != null)
        {
            xPreBlade.bToBeDestroyed = true;
        }
        if (xFlames != null)
        {
            xFlames.bToBeDestroyed = true;
        }
        if (xBlade != null)
        {
            xBlade.bToBeDestroyed = true;
        }
        base.OnDestroy();
    }
}
