using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// This class handles to flow of the spell over time
    /// </summary>
    public class _Spells_StaticTouchInstance : ISpellInstance
    {
        /// <summary>
        /// Each orb owns one effect, and Orb.Update places that effect on an ellipse around the
        /// owner's render component.
        /// </summary>
        public List<Orb> lxOrbs = new List<Orb>();               //These are the orbs surrounding our player, each contains an effect its transform is based on
        public int iDetonationCooldown_Base = 1;                 //The cooldown the spell has to slow down how quick it is used
        public int iDetonationCooldown_Min = 1;                  //This is the minimum cooldown it can have, becomes slower the more orbs it has
        public int iExistTimer;                                  //Time we've existed for (orb rotation etc)
        /// <summary>
        /// Charge runs from 0 up to this value. GetMATK and GetDetonationCooldown divide by it, so
        /// it must not be zero.
        /// </summary>
        public int iMaxOrbPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_MaxChargeUps);  //Being recharged quicker, stronger orbs etc, allowing for a higher DPS
        public int iMaxOrbs;
        public float fAddMATK_Base;                              //The MATK percent being added to our player's magic stats per detonation. Based on the lowest level we're unlocked
        public float fAddMATK_Max;                               //The highest of the percent we can get. Based on the highest level we're unlocked
        /// <summary>
        /// 5 means never synced. Init sets it to 0, the first ClientUpdate sends the request and
        /// moves it to 1, and instruction 8 moves it to 2. Below 2, every server instruction except
        /// 8 is ignored.
        /// </summary>
        public int iClientSyncPhase = 5;                         //A server instruction used to find if the client has been connected on for the spell or not yet
        public float fRotationOffset;                            //A rotation offset used for the rotation of the orbs, based on iExistTimer
        /// <summary>
        /// Held until Recall so that hits reported late in a frame still detonate.
        /// </summary>
        public List<DelayedDetonation> lxDelayedDetonations = new List<DelayedDetonation>(); //Detonations which are delayed by a few frames to keep in sync with another instrution

        public float fOrbRotationSpeed = 0.02f;                                               //The speed of our orbs rotation
        public int iCurrentCooldown;
        public int iTimeWithoutOrbs;                             //How long we've been without orbs, used to kill the spell
        public int iTimeSinceHit;                                //How long we've gone without dealing damage (used for charge levels)
        public int iConsecutiveHits;                             //The amount of consecutive hits (used for charge levels)
        public int iOrbPower;                                    //Our specific current charge level

        /// <summary>
        /// We override recall so we can recall our delayed detonations
        /// </summary>
        public override void Recall()
        {
            // RemoveAt(i--) keeps the index on the next entry after each removal, so the list is
            // always empty when the loop ends.
            for (int i = 0; i < lxDelayedDetonations.Count; i++)
            {
                DetonateOrb(lxDelayedDetonations[i].xBaseStats, lxDelayedDetonations[i].v2Pos);
                lxDelayedDetonations.RemoveAt(i--);                                            //We need to remove so we know this isn't to be processed anymore
            }
        }

        #region Server

        /// <summary>
        /// This function finds our owner, initializes our level from the cast, recalculates details with it and refills our orbs based on the level
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // If the connection is not in dixPlayers, xSpellOwner stays as it was, and later casts
            // to PlayerEntity depend on it.
            long iPlayerConnection = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(iPlayerConnection))
                xSpellOwner = Program.GetTheGame().dixPlayers[iPlayerConnection].xEntity;        //Get our owner
            // The level arrives as a float, so it is truncated. Only levels 1 to 4 set any details
            // or refill any orbs.
            iPowerLevel = (int)p_afInitFloats[0];                                                //Get our initialization power level
            UpdateDetails();                                                                     //Re-arrange the values depending on our new level
            RefillOrbsBasedOnLevel(iPowerLevel);                                                 //Re-fill according to our new orb levels
            // This arms ClientUpdate to ask the server for a full state sync (request 0, answered
            // by instruction 8).
            iClientSyncPhase = 0;
        }
        /// <summary>
        /// Returns our current MATK percent based on our orb power
        /// </summary>
        public float GetMATK()
        {
            //We do a clerp based on our maximum charge up level
            return fAddMATK_Base + (fAddMATK_Max - fAddMATK_Base) * (iOrbPower / (float)iMaxOrbPower);
        }
        /// <summary>
        /// Returns our detonation cooldown based on our orb power and our owner's CSPD
        /// </summary>
        public float GetDetonationCooldown()
        {
            //We also do a clerp for this. Take the int as the cooldown is an int and not a float
            return (int)(iDetonationCooldown_Base + (iDetonationCooldown_Min - iDetonationCooldown_Base) * (iOrbPower / (float)iMaxOrbPower)) / ((xSpellOwner as WorldActor).xBaseStats.fCastSPDFactor);
        }
        /// <summary>
        /// Refills our orbs according to the level specified with a bool to send or not
        /// </summary>
        public void RefillOrbsBasedOnLevel(int iLevel, bool bSend = true)
        {
            // Any level outside 1 to 4 refills nothing, and AddOrbs(0) still sends instruction 2
            // when bSend is set.
            int iRefillOrbs = 0;
            //The amount we refill is based on what level invokes it
            if (iLevel == 1)
                iRefillOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL1);
            else if(iLevel == 2)
                iRefillOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL2);
            else if (iLevel == 3)
                iRefillOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL3);
            else if (iLevel == 4)
                iRefillOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL4);
            AddOrbs(iRefillOrbs, bSend);
        }
        /// <summary>
        /// Updates details according to our current power level
        /// </summary>
        public void UpdateDetails()
        {
            //First level
            if (iPowerLevel == 1)
            {
                iMaxOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL1);
                // Settings are in seconds and are turned into frames at 60 per second, for example
                // 0.5 s becomes 30 frames. The (int) cast truncates, so 0.51 s also gives 30.
                iDetonationCooldown_Base = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL1) * 60.0f);
                // The settings hold whole percents, for example 40 becomes 0.4 of MATK per hit.
                fAddMATK_Base = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL1) / 100.0f;            //The divide by 100 is percent calculation

                iDetonationCooldown_Min = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MinCooldownL1) * 60.0f);
                fAddMATK_Max = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL1) / 100.0f;
            }
            //Second level
            else if (iPowerLevel == 2)
            {
                iMaxOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL2);
                iDetonationCooldown_Base = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL2) * 60.0f);
                fAddMATK_Base = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL2) / 100.0f;            //The divide by 100 is percent calculation

                iDetonationCooldown_Min = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MinCooldownL2) * 60.0f);
                fAddMATK_Max = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL2) / 100.0f;
            }
            //Third level
            else if (iPowerLevel == 3)
            {
                iMaxOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL3);
                iDetonationCooldown_Base = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL3) * 60.0f);
                fAddMATK_Base = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL3) / 100.0f;            //The divide by 100 is percent calculation

                iDetonationCooldown_Min = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MinCooldownL3) * 60.0f);
                fAddMATK_Max = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL3) / 100.0f;
            }
            //Fourth level
            else if (iPowerLevel == 4)
            {
                iMaxOrbs = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL4);
                iDetonationCooldown_Base = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL4) * 60.0f);
                fAddMATK_Base = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL4) / 100.0f;            //The divide by 100 is percent calculation

                iDetonationCooldown_Min = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MinCooldownL4) * 60.0f);
                fAddMATK_Max = SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL4) / 100.0f;
            }
        }
        /// <summary>
        /// Adds a given amount of orbs
        /// </summary>
        public void AddOrbs(int iOrbs, bool bSend = true)
        {
            // The cap is checked here and again after each add, so the count never goes past
            // iMaxOrbs. With 3 of 5 orbs and a request for 4, only 2 are added.
            if (lxOrbs.Count >= iMaxOrbs)                          //Return if our orbs are already full
                return;
            #region Add new Orbs
            for (int i = 0; i < iOrbs; i++)
            {
                // Each orb rotates around the owner's render component, so the owner must be a
                // PlayerEntity.
                lxOrbs.Add(new Orb(Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects
                    ._SpellEffects_Wind_StaticTouchOrb, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)), (xSpellOwner as PlayerEntity).xRenderComponent));
                // The orb is lifted 10 pixels so it floats above the ground position.
                lxOrbs[lxOrbs.Count - 1].xEffect.xRenderComponent.v2OffsetRenderPos.Y = -10.0f;
                lxOrbs[lxOrbs.Count - 1].fRotationSpeed = fOrbRotationSpeed;
                // Orbs take the spell instance's color.
                lxOrbs[lxOrbs.Count - 1].xEffect.xRenderComponent.cColor = xRenderComponent.cColor;

                // Animations are grouped in tens per charge level. Power 2 uses animation 20, and
                // OrbPowerChange uses the +1 and +3 entries of a group.
                ushort iAnimationFromPower = (ushort)(iOrbPower * 10);
                lxOrbs[lxOrbs.Count - 1].xEffect.xRenderComponent.AsAnimated().SwitchAnimation(iAnimationFromPower);

                if (lxOrbs.Count >= iMaxOrbs)
                    break;
            }
            #endregion
            // This is called right away so new orbs have a position on the frame they are made and
            // do not sit at Vector2.Zero.
            RotateEffects();                                                          //Call this soon after so the positions are immediately set, so the costumes can't detect distance and see if they're in range to render an orb above her back
            if(bSend)
                SendClientInstruction_ThroughCutscene(2, new float[] { iOrbs });                    //Tell the client we added our desired orbs
        }
        /// <summary>
        /// Instantly detonates (rids) the first orb
        /// </summary>
        public void InstaDetonateOrb()
        {
            // With no orbs this does nothing and sends nothing. The client's instruction 8 loop
            // depends on that.
            if (lxOrbs.Count == 0)
                return;
            // The effect is flagged for destruction, not faded out, so it disappears at once.
            lxOrbs[0].xEffect.bToBeDestroyed = true;                                               //We don't play the normal effect, just the instant one
            lxOrbs.RemoveAt(0);                                                                    //Remove it from the list we have
            SendClientInstruction_ThroughCutscene(7);                                        //Tell our client we've instanta-removed it, so they also do this and play the effect accordingly
        }
        /// <summary>
        /// Delays a detonation for a couple of frames at the end of the instance
        /// </summary>
        public void DetonateOrb_Delayed(BaseStats xBaseStats, Vector2 v2Pos)
        {
            // One entry is added for every call, even several for the same target.
            lxDelayedDetonations.Add(new DelayedDetonation(xBaseStats, v2Pos));                    //Add it to our list
            //If the master is already done we still want to detonate it from our Recall() function so make sure we're invoked
            if (!Program.game.xEntityMaster.lxToRecall.Contains(this))
                Program.game.xEntityMaster.lxToRecall.Add(this);
        }
        /// <summary>
        /// Detonates an orb from what the server sent down
        /// </summary>
        public void DetonateOrb_Client(ushort iSpellID, Vector2 v2TargetPos)
        {
            #region Find Orb
            // The client runs the same selection on the midpoint the server sent, so both sides
            // usually remove an orb in the same position.
            Orb xOrbToUse = FindBestOrb(v2TargetPos);                                             //Function here found & commented
            #endregion
            #region Spark
            //None here, we don't really need one also there are too many things going on
            #endregion
            #region Damage Instance
            _Spells_StaticTouchDamage xDamageInstance = (_Spells_StaticTouchDamage)Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._Magic_Wind_StaticTouchProjectile,
                xSpellOwner, xOrbToUse.xEffect.xTransform.v2Pos, false);

            // The damage instance takes over the orb's effect as its projectile. The orb is then
            // only dropped from the list and is not destroyed.
            xDamageInstance.xCubeEffect = xOrbToUse.xEffect;
            // Start velocity points from the owner out through the orb, at length 3.
            xDamageInstance.v2StartDirection = Utility.Normalize(xOrbToUse.xEffect.xTransform.v2Pos - xSpellOwner.xTransform.v2Pos) * 3.0f;
            xDamageInstance.v2EndTarget = v2TargetPos;

            xDamageInstance.xParentInstance = this;

            Program.game.xSoundSystem.PlayCue("StaticTouch_Attack", xDamageInstance.xTransform);
            #endregion
            #region Remove Orb
            // Removing it last keeps xOrbToUse valid while the damage instance is set up.
            lxOrbs.Remove(xOrbToUse);
            #endregion
        }
        /// <summary>
        /// Picks the orb whose direction to the target lies closest to one of two reference
        /// directions. The list must not be empty, and DetonateOrb checks this before calling.
        /// </summary>
        public Orb FindBestOrb(Vector2 v2TargetPos)
        {
            // The orbs are compared by distances between unit vectors, which lie between 0 and 2,
            // so 99 is beaten by the first orb.
            float fBestAngle = 99.0f;                                                              //Our closest distrance we've found yet
            int iNextOrb = -1;                                                                     //Our current computed next orb

            //The offset angles
            Vector2 v2Offset = Utility.Normalize(v2TargetPos - xSpellOwner.xTransform.v2Pos);      //To find the angle we compare vector angles rather than actual angles. This is a base dummy vector to move around to find angles we compare
            Vector2 v2OffsetRight = v2Offset;
            // Rotates by 126 degrees, about 2.199 rad.
            v2Offset = Utility.RotateDirectionVector(v2Offset, ((126.0f * 3.14159265f / 180.0f)));        //The angle offsets based on overall testing. These values probably aren't even true, the tester solution created clear overlay circles and these values gave a 
            // This rotates the original direction by the same angle the other way, so the two
            // reference directions lie on either side of the owner-to-target direction.
            v2OffsetRight = Utility.RotateDirectionVector(v2OffsetRight, -((126.0f * 3.14159265f / 180.0f)));  //nice even spread out hitting the base targetPos's basic gameFeel!
            for (int i = 0; i < lxOrbs.Count; i++)
            {
                Vector2 v2Direction = Utility.Normalize(v2TargetPos - lxOrbs[i].xEffect.xTransform.v2Pos);     //Simple direction from target to orb
                // The lower of the two distances decides the orb. On a tie the earlier orb in the
                // list wins, because the test is a strict less-than.
                float fTempAngle = (float)Math.Min(Vector2.Distance(v2Direction, v2Offset),                           //Try get which one's closer, using simulation offset angles from and to the target to do this
                                         Vector2.Distance(v2Direction, v2OffsetRight));                            //Get the closest between our angle offsets

                //If this orb is closer than our current best, it's our new next orb (lower angle is better)
                if (fTempAngle < fBestAngle)
                {
                    fBestAngle = fTempAngle;
                    iNextOrb = i;
                }
            }

            return lxOrbs[iNextOrb];
        }
        /// <summary>
        /// Detonates an orb, which means spawning a damage instance for the given defenderBasestats, also sends the clients a message to do this
        /// </summary>
        public void DetonateOrb(BaseStats xDefenderBasestats, Vector2 v2TargetPos)
        {
            #region Cancel
            // A detonation with no orbs is dropped without consuming a cooldown or a hit.
            if (lxOrbs.Count == 0)
                return;

            // Only enemies, players and NPCs can trigger a detonation. Anything else, or null
            // stats or a null owner, is ignored.
            if (xDefenderBasestats == null || xDefenderBasestats.xOwner == null || (xDefenderBasestats.xOwner.enEntityType != IEntity.EntityType.Enemy
                && xDefenderBasestats.xOwner.enEntityType != IEntity.EntityType.Player && xDefenderBasestats.xOwner.enEntityType != IEntity.EntityType.NPC))
                return;
            #endregion
            #region Find Orb
            //We calculate the distance to the target's pos, which is the middle of our character and the targeted position (this is sent down to help a multi before the events caught up DAMMIT)
            Vector2 v2OrbCalculationTarget = (v2TargetPos + xDefenderBasestats.xOwner.xTransform.v2Pos) / 2.0f;
            //Send up here!
            ushort iDetonationID = ISpellInstance.iIDPool++;
            //Tell our clients to also detonate this orb using their own selected orb
            SendClientInstruction_ThroughCutscene(4, new float[] { iDetonationID, v2OrbCalculationTarget.X, v2OrbCalculationTarget.Y });

            // Same selection as DetonateOrb_Client, so both sides agree on which orb position
            // flies.
            Orb xOrbToUse = FindBestOrb(v2OrbCalculationTarget);                                           //This function is in existance to make the transition easier
            #endregion
            #region Spark
            //None here, we don't really need one also there are too many things going on
            #endregion
            #region Damage Instance
            //Create an instance that will do the damage with the basestats we've specified
            _Spells_StaticTouchDamage xDamageInstance = (_Spells_StaticTouchDamage)Program.game._EntityMaster_AddSpellInstance(iDetonationID, SpellCodex.SpellTypes._Magic_Wind_StaticTouchProjectile, 
                xSpellOwner, xOrbToUse.xEffect.xTransform.v2Pos, false);

            xDamageInstance.xCubeEffect = xOrbToUse.xEffect;
            xDamageInstance.v2StartDirection = Utility.Normalize(xOrbToUse.xEffect.xTransform.v2Pos - xSpellOwner.xTransform.v2Pos) * 3.0f;
            xDamageInstance.v2EndTarget = v2OrbCalculationTarget;

            // Only the server sets a target actor and damage. The client instance is visual.
            xDamageInstance.xTargetActor = xDefenderBasestats.xOwner as WorldActor;

            xDamageInstance.xDummyPhase.xStats.enAttackType = AttackStats.Type.Magical;
            xDamageInstance.xDummyPhase.xStats.enAttackElement = AttackStats.Element.Wind;
            xDamageInstance.xDummyPhase.xStats.enAttackCategory = AttackStats.Category.Spell;

            xDamageInstance.xParentInstance = this;

            Program.game.xSoundSystem.PlayCue("StaticTouch_Attack", xDamageInstance.xTransform);

            BaseStats xAttackerBasestats = (xSpellOwner as PlayerEntity).xBaseStats;
            float fExtraArPen = 0;
            // Owning the Echo card adds armor penetration on top of the penetration for the
            // current charge level.
            if ((xSpellOwner as PlayerEntity).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
                fExtraArPen += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);

            int newDamage = 0;
            #region Calculation

            // Base damage is MATK times the charge-scaled percent, truncated. For example, 200
            // MATK × 0.75 gives 150.
            newDamage = (int)(xAttackerBasestats.iMATK * GetMATK());
            
            // Magic bonus is applied first, then wind bonus, each on the result of the one before.
            newDamage = AttackStats.ApplyMagicalBonusDamage((xSpellOwner as PlayerEntity).Owner, xDefenderBasestats, newDamage);
            newDamage = AttackStats.ApplyWindBonusDamage((xSpellOwner as PlayerEntity).Owner, xDefenderBasestats, newDamage);

            //This part is a hack to ensure each has random damage
            newDamage = newDamage + (int)(newDamage * 0.1f * CAS.RandomInLogic.NextDouble());

            // Armor penetration comes from the spell level plus the card bonus. Defense reduction
            // is applied after the random spread.
            newDamage = Program.game._AttackStats_CalculateDefenseReduction(newDamage, xDefenderBasestats, ISpellInstance.GetArPenForCharge(iPowerLevel) + fExtraArPen, false, false);

            #endregion
            //Now, normally a hit results from an attack, so this damage + attack are conjoined in a dummy phase
            xDamageInstance.xDummyPhase.xOwner = xSpellOwner;
            xDamageInstance.iDamage = newDamage;
            #endregion
            #region Remove Orb
            lxOrbs.Remove(xOrbToUse);
            #endregion
            #region Reset Detonation
            // The cooldown is set here, but it is only counted down in Update.
            iCurrentCooldown = (int)GetDetonationCooldown();
            iTimeSinceHit = 0;
            iConsecutiveHits++;
            // Charge rises on every Nth consecutive hit. With N = 3, hits 3, 6 and 9 each power up
            // once, and PowerUp stops at iMaxOrbPower. N must not be zero.
            if (iConsecutiveHits % SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_HitsToChargeUp) == 0)
                PowerUp();                                                       //If we're on the right hit, charge up
            #endregion
        }
        /// <summary>
        /// Rotates our currently existing orb effects around our player with a constant spread that tries to be as even as possible, as it looks a lot nicer when the orbs are even
        /// </summary>
        public void RotateEffects()
        {
            // The shared phase grows by the current charge rotation speed each call and wraps once
            // past 2π.
            fRotationOffset += fOrbRotationSpeed;
            if (fRotationOffset > (Math.PI * 2))
                fRotationOffset -= (float)(Math.PI * 2);                               //We need to do this so it doesn't get too high over a super long game. Allow it to get VERY high for smoothness

            float fBasePos = fRotationOffset;
            // With no orbs this is infinity, but the loop below then runs zero times, so nothing
            // uses it.
            float fPosSpread = (float)(Math.PI * 2) / lxOrbs.Count;

            int iHit = 0;               //This keeps track to our current orb & multiplies us by the distance in our position list
            
            PlayerEntity xPlayer = xSpellOwner as PlayerEntity;                                 //Sneak this here to modify the alphas of the orbs if the player is invisible
            // The list is walked backwards, so the last orb takes spread 0. For example, 4 orbs
            // get 0, π/2, π and 3π/2 plus the phase.
            for (int i = lxOrbs.Count - 1; i >= 0; i--)
            {
                //We can just multiply by a float not Y (for some retarded reason Y and X are unconventional in half of SoG's methods)
                float fTargetPos = fPosSpread * iHit;
                lxOrbs[i].fTargetRotation = fTargetPos + fBasePos;
                if (lxOrbs[i].fTargetRotation > (Math.PI * 2))
                    lxOrbs[i].fTargetRotation -= (float)(Math.PI * 2);                       //Again, we wrap around at scale

                // This replaces the per-orb speed with 0.3 rad a frame, so orbs quickly catch up
                // to their slots after a count change.
                lxOrbs[i].fRotationSpeed = 0.3f;
                lxOrbs[i].Update();
                #region Pos First Frame
                // On the first frame each orb is placed straight on its slot. Otherwise every orb
                // would sweep around from angle 0.
                if (iExistTimer == 0)
                    lxOrbs[i].fCurrentRotation = lxOrbs[i].fTargetRotation;        //In order for them to rotate smooth, we need to hard set their position on the first frame

                #endregion

                // Orbs copy the player's alpha while the player is not fully opaque, and also
                // while the first orb is still faded and the player's animation index is below 12.
                if (xPlayer.xRenderComponent.fAlpha != 1.0f ||
                    (lxOrbs.Count > 0 && lxOrbs[0].xEffect.xRenderComponent.fAlpha < 1.0f && xPlayer.xRenderComponent.iActiveAnimation < 12))           //One more alpha check for the player hitting against something
                    lxOrbs[i].xEffect.xRenderComponent.fAlpha = xPlayer.xRenderComponent.fAlpha;                    //This is a hack way to make sure the orbs DEFINITELY have the same alpha as player, even if it's invisible xD. Plus we don't call it this way anymore so it's cool
                iHit++;
            }
        }
        /// <summary>
        /// We refresh by revitalizing our critera
        /// </summary>
        public override void RefreshPersistent()
        {
            // The old orbs are dropped from the list without being faded or destroyed here. The
            // refill is not sent, because each side does its own refill.
            lxOrbs.Clear();
            iExistTimer = 0;
            RefillOrbsBasedOnLevel(iPowerLevel, false);
            // The consecutive hit count is reset, but charge (iOrbPower) is kept.
            iConsecutiveHits = 0;
        }
        /// <summary>
        /// Call our orb power level change, we do this to jump the color of all our orbs to the next color, making start it then change over later
        /// </summary>
        public void OrbPowerChange(bool bUpgrade)
        {
            //First upgrade, from normal blue to yellow
            if (iOrbPower == 0)
            {
                foreach (Orb orb in lxOrbs)
                {
                    if (!bUpgrade)
                    {
                        // On a power-down, orbs move to animation 1 and a sparkle at group+1 (11,
                        // 21 or 31) fades over 40 frames at the orb's position.
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);         //Switch the animation over, we're using a normal one to indicate the upgrade, so we're essentially matching our orbs to it
                        #region Sparkle Yellow

                        SortedAnimated xStopSparkle = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects
                        ._SpellEffects_Wind_StaticTouchOrb, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // The sparkle shares the orb's transform object, so it follows the orb
                        // while it fades.
                        xStopSparkle.xRenderComponent.xTransform = orb.xEffect.xRenderComponent.xTransform;
                        xStopSparkle.xRenderComponent.AsAnimated().SwitchAnimation(1 * 10 + 1);
                        xStopSparkle.xRenderComponent.v2OffsetRenderPos = orb.xEffect.xRenderComponent.v2OffsetRenderPos;
                        // One unit above the orb so the sparkle draws over it.
                        xStopSparkle.xRenderComponent.fVirtualHeight = orb.xEffect.xRenderComponent.fVirtualHeight + 1.0f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xStopSparkle.xRenderComponent, 40, xStopSparkle, 1.0f, 0.0f), true);

                        #endregion
                    }
                }
                // Rotation speed rises with charge: 0.02, 0.04, 0.07 and 0.1 rad per frame.
                fOrbRotationSpeed = 0.02f;                                                                     //Slow rotation speed
            }
            //From yellow to red
            else if (iOrbPower == 1)
            {
                foreach (Orb orb in lxOrbs)
                {
                    if (!bUpgrade)
                    {
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(11);                          //Go to the transition we use for visuals
                        #region Sparkle Red

                        SortedAnimated xStopSparkle = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects
                        ._SpellEffects_Wind_StaticTouchOrb, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xStopSparkle.xRenderComponent.xTransform = orb.xEffect.xRenderComponent.xTransform;
                        xStopSparkle.xRenderComponent.AsAnimated().SwitchAnimation(2 * 10 + 1);
                        xStopSparkle.xRenderComponent.v2OffsetRenderPos = orb.xEffect.xRenderComponent.v2OffsetRenderPos;
                        xStopSparkle.xRenderComponent.fVirtualHeight = orb.xEffect.xRenderComponent.fVirtualHeight + 1.0f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xStopSparkle.xRenderComponent, 40, xStopSparkle, 1.0f, 0.0f), true);

                        #endregion
                    }
                    else
                    {
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);                                 //To indicate properly to the client where this orb used to be at, jump to frame 3, also needs to match what the other orbs on server are changing to
                    }
                }
                fOrbRotationSpeed = 0.04f;                                   //Rotate a little faster to indicate energy charging
            }
            //From red to purple
            else if (iOrbPower == 2)
            {
                foreach (Orb orb in lxOrbs)
                {
                    if (!bUpgrade)
                    {
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(21);                          //Go to the transition we use for visuals
                        #region Sparkle Purple

                        SortedAnimated xStopSparkle = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects
                        ._SpellEffects_Wind_StaticTouchOrb, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xStopSparkle.xRenderComponent.xTransform = orb.xEffect.xRenderComponent.xTransform;
                        xStopSparkle.xRenderComponent.AsAnimated().SwitchAnimation(3 * 10 + 1);
                        xStopSparkle.xRenderComponent.v2OffsetRenderPos = orb.xEffect.xRenderComponent.v2OffsetRenderPos;
                        xStopSparkle.xRenderComponent.fVirtualHeight = orb.xEffect.xRenderComponent.fVirtualHeight + 1.0f;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xStopSparkle.xRenderComponent, 40, xStopSparkle, 1.0f, 0.0f), true);

                        #endregion
                    }
                    else
                    {
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(13);         //Go to frame 3 again, this time we jump to purple which indicates the using of the transition we use for visuals. This will cause a weird jump on the red orbs for the first frame but won't matter because the orb is destroyed
                    } }
                fOrbRotationSpeed = 0.07f;                                   //Rotate fast to indicate energy charging
            }
            //From purple to wind orb
            else if (iOrbPower == 3)
            {
                foreach (Orb orb in lxOrbs)
                {
                    if (bUpgrade)
                    {
                        // Only reaching power 3 from below switches the orbs here. A power-down
                        // never reaches this branch.
                        orb.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(23);         //Go to the transition we use for visuals, this time it's the wind transition for our character and all orbs, as they're also wind
                    }
                }
                fOrbRotationSpeed = 0.1f;                                   //Rotate super fast to indicate energy charge limit has been hit and not leveling up further, doing this here so we don't charge everytime we upgrade
            }
        }
        /// <summary>
        /// Lower our charge by one
        /// </summary>
        public void PowerDown()
        {
            // A power-down at 0 does nothing and sends nothing, so the callers' while loops always
            // end.
            if (iOrbPower > 0)
            {
                iOrbPower--;
                OrbPowerChange(false);
                SendClientInstruction_ThroughCutscene(6);
            }
        }
        /// <summary>
        /// Increase our charge by one
        /// </summary>
        public void PowerUp()
        {
            // A power-up at the maximum does nothing and sends nothing, so extra hits past the cap
            // cost no messages.
            if (iOrbPower < iMaxOrbPower)
            {
                iOrbPower++;
                OrbPowerChange(true);
                SendClientInstruction_ThroughCutscene(5);
            }
        }
        /// <summary>
        /// Our server-side update, we have a sphere of server-controlled orbs, where each is at different distance and angle based on a rotation that increments at a constant value based on the total amount of existing orbs, and if a new orb is added and the previous ones snap a little or something, it's fine
        /// </summary>
        public override void Update()
        {
            // Once flagged, the instance does no more work. Each destroy path below sends
            // instruction 1 once, and clients turn it into the same flag.
            if (bToBeDestroyed)
                return;

            if (!Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))      //This should never happen, but this is a last resort check
            {
                bToBeDestroyed = true;
                SendClientInstruction_ThroughCutscene(1);
                return;
            }

            // The count down happens before the death check, so it still ticks on the frame the
            // spell is destroyed.
            if (iCurrentCooldown > 0)
                iCurrentCooldown--;                                                    //Reduce our cooldown, the cooldown is server and client side

            if ((xSpellOwner as PlayerEntity).Owner.xViewStats.bIsDead)                //This is another check to makesure our player didn't log off or somehow softlock, as in rare cases the spell will remain on the server when respawning. It doesn't occur nowadays, but who knows
            {
                bToBeDestroyed = true;
                SendClientInstruction_ThroughCutscene(1);
                return;
            }

            iTimeSinceHit++;                                                           //Increment the time since we've hit an enemy for charging purposes
            iExistTimer++;                                                             //Increment our current existing time for rotational purposes
            RotateEffects();                                                           //Rotate the effects about our character
            #region Kill If No Orbs

            if (lxOrbs.Count == 0)
            {
                iTimeWithoutOrbs++;                                                    //This is a simple measurement of how long we've existed for without orbs, as we want to kill the effect after its life is finished
                // 300 frames is 5 seconds at 60 frames per second. Any orb in the list resets the
                // count.
                if (iTimeWithoutOrbs >= 5 * 60)                                        //After 5 seconds (Hitting this should be important and rare)
                {
                    bToBeDestroyed = true;                                             //Destroy us
                    SendClientInstruction_ThroughCutscene(1);
                }
            }
            else
            {
                iTimeWithoutOrbs = 0;                                                  //If we've had orbs, we stay alive with a fresh life ready to be sucked out :( wahhhhh
            }
            #endregion
            #region Particles
            // At most one spark a second, and only while the player is fully visible. The spark
            // uses charge as its animation index.
            if (lxOrbs.Count > 0 && iExistTimer % 60 == 0 && (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha == 1.0f)                  //We use this in some strange mathematical wizardry
            {
                // The spark shares the orb's transform, so it follows that orb.
                Orb xSparkOrb = lxOrbs[CAS.RandomInLogic.Next(lxOrbs.Count)];

                SortedAnimated.SortedAnimatedEffects enSparkToUse;                 //We use a random spark, so we choose one from our two
                if (CAS.RandomInLogic.Next(2) == 0)                                //Coinflip
                    enSparkToUse = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbSparkA;       //Choice
                else                                                               //The other side of the flip
                    enSparkToUse = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbSparkB;       //Second choice
                SortedAnimated xOrbSpark = Program.game._EffectMaster_AddEffect(new SortedAnimated(xSparkOrb.xEffect.xTransform.v2Pos, enSparkToUse,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xOrbSpark.xRenderComponent.v2OffsetRenderPos.Y = xSparkOrb.xEffect.xRenderComponent.v2OffsetRenderPos.Y;
                xOrbSpark.xRenderComponent.xTransform = xSparkOrb.xEffect.xTransform;
                xOrbSpark.xRenderComponent.cColor = xSparkOrb.xEffect.xRenderComponent.cColor;
                xOrbSpark.xRenderComponent.AsAnimated().SwitchAnimation((ushort)iOrbPower);
            }
            #endregion
            #region Disable Hits

            // The test is strict (greater than), so hits reset one frame after the time is
            // reached. For example, a 2 s setting resets on frame 121.
            if (iTimeSinceHit > SpellVariable.Get(SpellVariable.Handle.Spells_StaticTouch_TimeUntilHitsReset) * 60)
                iConsecutiveHits = 0;
            #endregion
            #region Charge Down

            // Charge first drops exactly at the start time, then every interval after it. With a 5
            // s start and a 2 s interval, it drops at frames 300, 420 and 540. The interval must
            // not be zero, because it is used as a modulo divisor.
            if (iTimeSinceHit >= SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_TimeUntilSpellPowerDownStart) * 60)                      //Start charging down after a while without hits
            {                                                                            //Then charge down by one level at a fixed interval
                int iTimeToStartCharge = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_TimeUntilSpellPowerDownStart) * 60;
                int iTimeToProcChargeAfterStart = SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_TimeBetweenSpellPowerDownAfterStart) * 60;
                // Equality here needs iTimeSinceHit to move one frame at a time, which Update
                // does.
                if ((iTimeSinceHit - iTimeToStartCharge) % iTimeToProcChargeAfterStart == 0)
                {
                    PowerDown();
                }
            }
            #endregion
            // The transform itself is never moved, so this only copies the current position for
            // syncing.
            xTransform.v2ServerPos = xTransform.v2Pos;                                                       //Sync position
        }
        /// <summary>
        /// Upgrades the instance's power by one, versus starting new instances every upgrade in the multi-spell spell
        /// </summary>
        public void Upgrade(int iNewLevel)
        {
            // The orb cap and cooldowns are reloaded before the refill, so the refill uses the new
            // cap. Existing orbs are kept.
            iPowerLevel = iNewLevel;
            UpdateDetails();
            RefillOrbsBasedOnLevel(iPowerLevel, false);
            // Instruction 3 makes the client repeat this same Upgrade, which does its own refill.
            SendClientInstruction_ThroughCutscene(3, new float[] { iNewLevel });
        }
        /// <summary>
        /// Used client-side to rotate orbs and stuff
        /// </summary>
        public override void ClientUpdate()
        {
            // The client keeps its own timer, so the first-frame snap in RotateEffects also
            // happens on clients.
            iExistTimer++;
            RotateEffects();
            // The sync request is sent once, only after Init has set the phase to 0.
            if (iClientSyncPhase == 0)
            {
                SendServerRequest(0);
                iClientSyncPhase = 1;
            }
        }
        #endregion
        #region Client
        public override void UpdatePosition() { }
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType) { }    //We don't really care, this is for spells on the ground (area ones)!
        /// <summary>
        /// Static touch does NO damage, only added effects, so we don't use this
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) { }
        public void OnPlayerHurt(PlayerView xView, int iInDamage, byte byType)
        {
            // Damage types 0 and 3 on the owning player remove all charge, one power level at a
            // time. Each step sends its own instruction 6.
            if ((byType == 0 || byType == 3) && xView == (xSpellOwner as PlayerEntity).Owner)
                while (iOrbPower > 0)
                    PowerDown();
        }
        #endregion
        #region Communication Functions
        //We receive our shit from the server
        public override void OnClientRequest(byte byInstructionID, params float[] afParams)
        {
            // Answers a joining client with orb count, charge and level. The client applies them
            // in reverse order.
            if (byInstructionID == 0)
            {
                //New player points at the end in case he spawns in the middle of something
                SendClientInstruction_ThroughCutscene(8, new float[] { lxOrbs.Count, iOrbPower, iPowerLevel });

                if (CAS.DebugAssert(true))
                    CAS.AddChatMessage("Client instruction sent!");
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Before the sync, everything except instruction 8 is dropped, so a late joiner never
            // applies deltas to a state it does not have yet.
            if (iClientSyncPhase < 2 && byInstructionID != 8)
                return;
            #region Instructions
            if (byInstructionID == 0)
            {
                // Instruction 0 is not sent from this file, and it falls through to the chain
                // below without a match.
                bDidHitMonster = true;
                bToBeDestroyed = true;
            }
            //Destroy
            if (byInstructionID == 1)
                bToBeDestroyed = true;
            //Add orbs amount server tells us
            else if (byInstructionID == 2)
                AddOrbs((int)afParams[0]);
            //Upgrade level
            else if (byInstructionID == 3)
                Upgrade((int)afParams[0]);
            else if (byInstructionID == 4)
            {
                //First component of the float is our spellID, and the others are our target position
                DetonateOrb_Client((ushort)afParams[0], new Vector2(afParams[1], afParams[2]));
            }
            else if (byInstructionID == 5)
                PowerUp();
            else if (byInstructionID == 6)
                PowerDown();
            else if (byInstructionID == 7)
                InstaDetonateOrb();
            else if (byInstructionID == 8)
            {
                // The phase is set first, so the later PowerUp and AddOrbs calls in this block are
                // not blocked.
                iClientSyncPhase = 2;
                #region Upgrade

                // The level comes first: Upgrade sets the orb cap and refills the orbs.
                int iDesiredLevel = (int)afParams[2];
                Upgrade(iDesiredLevel);
                #endregion
                #region Sync Power
                // Charge is stepped one level at a time, so each step plays its transition.
                int iDesiredZing = (int)afParams[1];
                while (iOrbPower < iDesiredZing)
                    PowerUp();
                while (iOrbPower > iDesiredZing)
                    PowerDown();
                #endregion
                #region Sync Orbs
                // The orb count comes last, so orbs added now use the synced charge animation.
                // Extra orbs are removed from the front of the list.
                int iDesiredOrbs = (int)afParams[0];
                int iOrbDistance = iDesiredOrbs - lxOrbs.Count;
                if (iOrbDistance < 0)                        //We have too many, so remove some
                {
                    int iOrbsToRemove = -iOrbDistance;
                    for (int i = 0; i < iOrbsToRemove; i++)
                        InstaDetonateOrb();
                }
                else if (iOrbDistance > 0)                  //We need to add some aeh
                {
                    AddOrbs(iOrbDistance);
                }
                #endregion
            }
            #endregion
        }
        #endregion
        public override void OnDestroy()
        {
            #region Fade Orbs Out

            // Remaining orbs fade over 30 frames rather than vanishing. The list is cleared so no
            // later update moves them.
            for (int i = 0; i < lxOrbs.Count; i++)
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxOrbs[i].xEffect.xRenderComponent, 30, lxOrbs[i].xEffect, 1.0f, 0.0f), true);
            lxOrbs.Clear();
            #endregion

            base.OnDestroy();

            // The owner's reference is cleared only if it still points to this instance, so a
            // newer instance is left alone.
            if (xSpellOwner is PlayerEntity && (xSpellOwner as PlayerEntity).xBaseStats.xStaticTouchInstance == this)
                (xSpellOwner as PlayerEntity).xBaseStats.xStaticTouchInstance = null;                //Null our reference

            // Unhooks OnPlayerHurt so a destroyed instance stops reacting to owner damage.
            Program.game.lxCallOnPlayerDamage.Remove(OnPlayerHurt);
        }

        /// <summary>
        /// One orb. It eases its angle toward a target slot and places its effect on an ellipse
        /// around rcRotateAround.
        /// </summary>
        public class Orb
        {
            public RenderComponent rcRotateAround;                              //What we're rotating around
            public SortedAnimated xEffect;                                      //We're the effect's rotation, but it's a nice rendering effect, so we use it

            public float fCurrentRotation;
            public float fTargetRotation;
            public float fRotationSpeed = 0.1f; 
            public Orb(SortedAnimated xEfe, RenderComponent rcRotateAround)
            {
                this.xEffect = xEfe;
                this.rcRotateAround = rcRotateAround;
            }

            public void Update()
            {
                #region Slowly Rotate

                // The angle only moves forward. Within one step it snaps to the target, and
                // otherwise a target behind the current angle is reached by going around past 2π.
                if (MathHelper.Distance(fCurrentRotation, fTargetRotation) < fRotationSpeed)
                    fCurrentRotation = fTargetRotation;
                else
                    fCurrentRotation += fRotationSpeed;                  //Increment normally
                if (fCurrentRotation > Math.PI * 2)
                {
                    fCurrentRotation -= (float)(Math.PI * 2);

                    // After a wrap past 2π the angle is clamped so it cannot pass a target that
                    // lies just after zero.
                    if (fCurrentRotation > fTargetRotation)             //Don't "spin out of control" flying beyond the target
                        fCurrentRotation = fTargetRotation;
                }
                #endregion
                #region Location

                float fDistance = 20.0f;                                 //Base, simple constant value for now, maybe change or add a little bitty offset later.
                // The Y axis is squashed to 9/16, so the orbit is 20 pixels wide and 11.25 pixels
                // tall.
                Vector2 v2RotationAdjust = new Vector2(1.0f, 9.0f / 16.0f);     //16:9 aspect (lack of screen space means it still goes very wide, who cares!)

                if (xEffect != null)
                {
                    #region Update Pos
                    Vector2 v2PosToAdd = Utility.RadiansToVector2(fCurrentRotation);
                    xEffect.xTransform.v2Pos = rcRotateAround.xTransform.v2Pos + v2PosToAdd * fDistance * v2RotationAdjust;
                    #endregion
                    // Matching the owner's virtual height lets the draw order switch as orbs pass
                    // in front of and behind the player.
                    xEffect.xRenderComponent.fVirtualHeight = rcRotateAround.fVirtualHeight;                    //We do this to make sure we can go past the player
                }
                #endregion
            }
        }
        /// <summary>
        /// Stores a hit for Recall to detonate later.
        /// </summary>
        public class DelayedDetonation
        {
            public Vector2 v2Pos;
            public BaseStats xBaseStats;
            public DelayedDetonation(BaseStats xBaseStats, Vector2 v2Pos)
            {
                this.v2Pos = v2Pos;
                this.xBaseStats = xBaseStats;
            }
        }
    }
}
