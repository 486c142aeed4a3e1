/*
 * Runs the Ice Nova hit zone and its visuals. CreateArbitraryFrostNova spawns an instance, sets
 * its attack stats by charge level and plays effects. Init handles a networked arrival: it either
 * hands the slot to a matching local temporary instance or plays the effects itself. Update grows
 * the sphere collider each tick until a timer ends it; at charge 4 it unregisters the attack just
 * before a delayed second wave, which reloads stronger stats, re-registers it and rings the centre
 * with ice spikes through CreateLotsOfMos and CreateMos. OnAttackHit adds impact effects and, in
 * the second wave, knocks up enemies.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// The instance type for the _FrostNova skill.
    /// </summary>
    public class _Spells_IceNovaInstance : ISpellInstance
    {
        /// <summary>
        /// Attack phase whose first collider is cast to a SphereCollider and grown every tick.
        /// CreateArbitraryFrostNova and the second wave in Update rewrite its stats, hit list and
        /// registration.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        /// <summary>
        /// Counts Update calls, including those made through ClientUpdate, and drives every timed
        /// step; it reaches 1 on the first tick.
        /// </summary>
        public int iExistTimer = 0;
        /// <summary>
        /// Below 3, exactly 3, and 4 or more select different effect sets; only 4 gets the second
        /// wave and the spike rings.
        /// </summary>
        public int iChargeLevel;
        /// <summary>
        /// Divides the 14-tick delay before the second wave, so a factor of 2 starts the wave at
        /// tick 7.
        /// </summary>
        public float fCSPDFactor = 1;
        /// <summary>
        /// Set once the second wave starts; OnAttackHit knocks enemies up only after that.
        /// </summary>
        public bool bSecondWave = false;

        public _Spells_IceNovaInstance() {}

        /// <summary>
        /// Reads the float slots as [0] owner player number, [1] charge level, [2] cast-speed
        /// factor and [3] the id of an instance already made locally, where 255 means none.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            int iLevel = (int)p_afInitFloats[1];
            iChargeLevel = iLevel;

            #region NetworkCheck
            byte byOwnerNumber = (byte)p_afInitFloats[0];
            byte byAlreadyCreatedId = (byte)p_afInitFloats[3];
            ISpellInstance xLocalGhost = null;

            // Only the owner's own machine looks for a locally made temporary copy; other machines
            // go straight to the effects branch.
            if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == byOwnerNumber)
            {
                if (byAlreadyCreatedId != 255)
                {
                    // If the owner expects a local copy and none is found, this instance hides its
                    // render component and is marked for removal, with no effects or sound.
                    xLocalGhost = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes._Magic_Ice_IceNova, CAS.LocalPlayer.xEntity, byAlreadyCreatedId);
                    if (xLocalGhost == null)
                    {
                        xRenderComponent.Unregister();
                        bToBeDestroyed = true;

                        return;
                    }
                }
            }

            if (xLocalGhost != null)
            {
                _Spells_IceNovaInstance xIceNovaIn = xLocalGhost as _Spells_IceNovaInstance;

                // A local copy already marked for removal takes this instance down with it.
                if (xIceNovaIn.bToBeDestroyed)
                {
                    bToBeDestroyed = true;
                    if (CAS.DebugAssert(true))
                        CAS.AddChatMessage("Icenova murdered!");

                    return;
                }

                if (CAS.DebugAssert(true))
                    CAS.AddChatMessage("Icenova assimilated!");

                // Otherwise the local copy replaces this instance. This instance drops its render
                // and attack registration through OnDestroy. The copy takes its id and its entry
                // in dixActiveSpellInstances and is then removed from the temporary list, so it
                // keeps running under the networked id.
                xRenderComponent.Unregister();
                this.OnDestroy();                
                xIceNovaIn.iID = iID;
                Program.game.xEntityMaster.dixActiveSpellInstances[iID] = xIceNovaIn;
                Program.game._EntityMaster_RemoveTemporarySpellInstance(xLocalGhost);
                xIceNovaIn.iLatestUpdate = int.MaxValue;
            }
            else
            #endregion
            {
                #region SpecialEffects
                // Copies the owner's virtual height when that player view is found; otherwise the
                // render height stays as it was.
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byOwnerNumber, true);
                if (xView != null)
                {
                    this.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight;
                }

                // Only the effects branch reads this slot; an adopted copy keeps its own factor.
                fCSPDFactor = p_afInitFloats[2];

                // For the top sprite, below 3 uses the base set, 3 uses the level 3 set, and 4 or
                // more uses the level 4 set; the bottom sprite below follows the same split.
                if (iChargeLevel == 3)
                {
                    SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkTop.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }
                else if (iChargeLevel >= 4)
                {
                    SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkTop.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }
                else
                {
                    SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkTop.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }

                if (iChargeLevel < 3)
                {
                    SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkBot.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }
                else if (iChargeLevel == 3)
                {
                    SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkBot.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }
                else
                {
                    SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSparkBot.xRenderComponent.fVirtualHeight += p_afInitFloats[0];
                }
                #endregion SpecialEffects

                #region FrostPathChecks
                // Lays seven frost-path marks at fixed offsets around the centre, the same pattern
                // CreateArbitraryFrostNova uses.
                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(3, 1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(-5, -1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(-1, -6),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(4, -6),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(7, -1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(-1, 4),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos + new Vector2(3, -9),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                #endregion

                Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", this, false, false);

                // Charges below 4 are marked for removal right after their effects, so on this
                // path Update returns at once for them.
                if (iChargeLevel < 4)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Builds a configured nova without an activation. It spawns the instance, sets collider
        /// layers and attack stats, adds freeze and chill by charge level, scales the collider by
        /// charge, then plays the same effects and sound as Init.
        /// </summary>
        public static void CreateArbitraryFrostNova(IEntity xOwner, Vector2 v2Position, int iDamage, int ibitColliderLayer, ushort iSpellID, int iChargeLevel = 1, float fCastSPDFactor = 1.0f)
        {
            float fOffset = 1;

            float fDefCastSPDFactor = fCastSPDFactor;

            // Spawns 3 units below v2Position and passes 0, the charge level, the cast-speed
            // factor and 255 as trailing values; the result is cast straight to this type.
            _Spells_IceNovaInstance xFrost = (_Spells_IceNovaInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._Magic_Ice_IceNova, xOwner, v2Position + new Vector2(0, 3), true, 0f, iChargeLevel, fCastSPDFactor, 255f); //3 offset
            xFrost.xSpellOwner = xOwner;
            // Assigning the factor after the spawn makes the instance hold the caller's value.
            xFrost.fCSPDFactor = fDefCastSPDFactor; 

            // This mask is also what CreateMos tests spike positions against for static collision.
            xFrost.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = ibitColliderLayer;
            xFrost.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xFrost.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            // Players become targets only when PvP is on.
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xFrost.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            xFrost.xAttackPhaseEnemy.xStats.fKnockBack = 20;
            xFrost.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
            xFrost.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Ice;
            xFrost.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xFrost.xAttackPhaseEnemy.xStats.fBonusCritMultiplier = -1;

            xFrost.iChargeLevel = iChargeLevel;

            // Worked example for a base chance c: Crippling Blast at level 2 with an increase
            // variable of 10 gives c × (1 + 2 × 10 / 100) = 1.2c. A Blue Slime card value of 25
            // gives a duration multiplier of 1.25.
            float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceBase);
            float fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationBase);
            float fProlongedDebuffMult = 1;

            if (xOwner is PlayerEntity)
            {
                PlayerView xOwnerView = (xOwner as PlayerEntity).Owner;

                if (xOwnerView.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
                    fProlongedDebuffMult = 1f + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration)/100f;

                if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                {
                    fFreezeChance *= (1 + xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100f);

                }
            }

            // Freeze is added only below charge 4, lasting 60 × base duration × card multiplier.
            if (iChargeLevel < 4)
                xFrost.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze, new float[] { fFreezeChance, 60*fFreezeDuration*fProlongedDebuffMult});

            // Chill is added for every charge, lasting 60 × (4 + charge) × multiplier, with a last
            // value of 1.65 + 0.1 × fOffset + 0.25 × charge. At charge 2 with no card, that gives
            // 360 and 2.25.
            xFrost.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1f, 60*(4 + iChargeLevel)*fProlongedDebuffMult, 0.8f, 1.65f + 0.1f * fOffset + 0.25f * iChargeLevel });


            #region VisualEffects
            // Charge 3 doubles the starting sphere radius and charge 4 triples it. Charge 5 or
            // more gets no sprites here and keeps the base radius, knockback 20 and the standard
            // chill.
            if (iChargeLevel < 3)
            {
                SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (iChargeLevel == 3)
            {
                SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                ((xFrost.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider)).fRadius *= 2;
                xFrost.xAttackPhaseEnemy.xStats.fKnockBack = 35;
            }
            else if (iChargeLevel == 4)
            {
                SortedAnimated xSparkTop = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                SortedAnimated xSparkBot = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFrost.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl4_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                ((xFrost.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider)).fRadius *= 3;
                xFrost.xAttackPhaseEnemy.xStats.fKnockBack = 10;
                xFrost.xAttackPhaseEnemy.xStats.iBreakingPower = 5;

                // Charge 4 replaces the chill set above with a three-value chill of fixed duration
                // 180 × multiplier.
                xFrost.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1f, 180f * fProlongedDebuffMult, 0.65f });
            }
            #endregion

            #region FrostPathChecks
            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(3, 1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(-5, -1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(-1, -6),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(4, -6),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(7, -1),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(-1, 4),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(xFrost.xTransform.v2Pos + new Vector2(3, -9),
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            #endregion

            Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xFrost, false, false);
        }

        /// <summary>
        /// Clients run the same Update; the network-role checks inside it keep them from changing
        /// the collider or stats.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            iExistTimer++;

            // Only the non-client side grows the hit sphere, by 2.25 per tick. Below charge 4,
            // that adds 16 × 2.25 = 36 before removal at tick 16.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 2.25f;
            }

            if (iChargeLevel < 4)
            {
                if (iExistTimer >= 16)
                {
                    bToBeDestroyed = true;
                }
            }
            else if (iChargeLevel == 4)
            {
                int iWaveOffset = 14;
                // The cast truncates: a factor of 1 gives 14, and 1.5 gives (int)9.33 = 9.
                iWaveOffset = (int)(iWaveOffset / fCSPDFactor);
                // Unregistering one tick before the second wave stops first-wave hits ahead of the
                // stat reset.
                if (iExistTimer == iWaveOffset - 1)
                    xAttackPhaseEnemy.UnregisterCurrent();

                // For the eleven ticks after the wave starts, the sphere grows by 2.5 on top of
                // the general 2.25, so 4.75 per tick. From the reset radius of 3 it reaches 55.25
                // at offset + 11.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iExistTimer > iWaveOffset && iExistTimer < iWaveOffset+12)
                {
                    (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 2.5f;
                }

                // Spike rings come every 2 ticks at distance multipliers 0.2 to 1.0, on ticks
                // offset to offset + 16, and removal follows at offset + 18. With an offset of 14,
                // the rings fall on ticks 14 to 30 and removal on tick 32.
                int iInstanceSpacing = 2;

                if (iExistTimer == iWaveOffset)
                {
                    // Rings spawn on every machine, while the stat reset below runs only off
                    // clients.
                    bSecondWave = true;
                    CreateLotsOfMos(0.2f);

                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Clearing the hit list lets first-wave targets be hit again. Damage
                        // doubles the value set at creation, and the gold freeze and chill replace
                        // the first ones.
                        xAttackPhaseEnemy.lxHitEntities.Clear();
                        (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius = 3;
                        xAttackPhaseEnemy.xStats.iBaseDamage *= 2;
                        xAttackPhaseEnemy.xStats.fKnockBack = 30;

                        float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceGold);
                        float fProlongedDebuffMult = 1;
                        float fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationGold);

                        if (xSpellOwner is PlayerEntity)
                        {
                            PlayerView xOwnerView = (xSpellOwner as PlayerEntity).Owner;
                            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                            {
                                fFreezeChance *= (1 + xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100f);
                            }
                            if (xOwnerView.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
                                fProlongedDebuffMult = 1f + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100f;

                        }

                        xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze, new float[] { fFreezeChance, 60*fFreezeDuration*fProlongedDebuffMult });
                        xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1f, 7*60*fProlongedDebuffMult, 0.65f, 5f });
                        // Re-registering brings the refreshed attack back after the unregister one
                        // tick earlier.
                        xAttackPhaseEnemy.RegisterCurrent();
                    }
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing)
                {
                    CreateLotsOfMos(0.3f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 2)
                {
                    CreateLotsOfMos(0.4f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 3)
                {
                    CreateLotsOfMos(0.5f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 4)
                {
                    CreateLotsOfMos(0.6f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 5)
                {
                    CreateLotsOfMos(0.7f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 6)
                {
                    CreateLotsOfMos(0.8f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 7)
                {
                    CreateLotsOfMos(0.9f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 8)
                {
                    CreateLotsOfMos(1.0f);
                }
                if (iExistTimer == iWaveOffset + iInstanceSpacing * 9)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Only charge 4 spawns spikes. The angle starts at 0 and advances by a random 0.4 to 0.8
        /// radians per step. The step that passes 2π still places a spike, so a ring holds 8 to 16
        /// spikes at 64 × fDistanceMultiplier from the centre, for example 12.8 at 0.2.
        /// </summary>
        public void CreateLotsOfMos(float fDistanceMultiplier)
        {
            if (iChargeLevel == 4)
            {
                float rad = 64;

                bool loop = true;
                float theta = 0;

                while (loop)
                {
                    theta += (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.4f + 0.4f;
                    if (theta > MathHelper.TwoPi)
                        loop = false;
                    CreateMos(xTransform.v2Pos + Utility.RotateDirectionVector(new Vector2(0, -1), theta) * rad * fDistanceMultiplier);
                }

                
            }
        }

        /// <summary>
        /// When the static check at radius 2 under the attack collider's layer mask returns true,
        /// no spike or mark is placed at that point.
        /// </summary>
        public void CreateMos(Vector2 v2Pos)
        {
            if (Program.game._CollisionMaster_CheckVsStatic(v2Pos, 2, xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers))
            {                
            }
            else
            {
                // Next(3) yields 0 to 2, and only 2 selects spike C, so spike A comes up two times
                // in three.
                int iGFX = Program.GetTheGame().randomInVisual.Next(3);
                ushort d_LookPath = 1;
                // Points left of the nova's centre play animation 3; all others play animation 1.
                if (v2Pos.X < xTransform.v2Pos.X)
                    d_LookPath = 3;

                SortedAnimated.SortedAnimatedEffects e_GFXID = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_NoveIceSpikeA;
                if (iGFX == 2)
                    e_GFXID = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_NoveIceSpikeC;

                SortedAnimated psaGiganticIceSpike = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, e_GFXID,RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                (psaGiganticIceSpike.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(d_LookPath, Animation.CancelOptions.RestartIfPlaying);
                // Each spike takes the nova's virtual height and gets a frost-path mark under it.
                psaGiganticIceSpike.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;


                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.NonSpellFrostPathA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            
        }

        /// <summary>
        /// Left empty, so nothing in this class moves the nova after it spawns.
        /// </summary>
        public override void UpdatePosition()
        {
        }

        /// <summary>
        /// Hit visuals play only when effects are on, but the knock-up below applies either way.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            SortedAnimated.SortedAnimatedEffects eGFXID = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Hit;

            Vector2 v2HitPos = xAtColData.v2PointOfImpact;
            if (Program.GetTheGame().bEffectsOn)
            {
                SortedAnimated psaHit = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2HitPos, eGFXID, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Binding the hit sprite to the target's transform and storing the impact point as
                // an offset keeps the flash on that spot as the target moves.
                psaHit.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                psaHit.xRenderComponent.v2OffsetRenderPos = v2HitPos - psaHit.xRenderComponent.xTransform.v2Pos;
                psaHit.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;


                Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(v2HitPos + new Vector2(3, 1),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_GroundFrost, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(v2HitPos + new Vector2(-5, -1),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_GroundFrost, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(v2HitPos + new Vector2(-1, -6),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_GroundFrost, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(v2HitPos + new Vector2(-1, 4),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_GroundFrost, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }

            // Only second-wave hits on enemies knock up, and only when breaking power is at least
            // the target's knockback resistance. After CreateArbitraryFrostNova's charge 4 setup
            // the power is 5, so resistance up to 5 qualifies.
            if (bSecondWave)
            {
                if (xBaseStats.xOwner is Enemy)
                {
                    if(xAttackPhaseEnemy.xStats.iBreakingPower >= xBaseStats.iKnockbackResistance)
                    {
                        float fForce = 2;
                        float fRelative = 0.25f;
                        Program.game._Enemy_KnockUp(xBaseStats.xOwner as Enemy, fForce, fRelative, true);
                    }
                }
            }
        }

        /// <summary>
        /// Init's adoption path calls this on the instance it discards, so that instance's attack
        /// phase is unregistered before the copy takes over.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhaseEnemy.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}
