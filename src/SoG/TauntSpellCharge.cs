/*
 * Runs the charge and release of the taunt spell. While the owner is charging, the local player's
 * copy calls UpdateTargets each tick, which picks enemies inside a cone in front of the owner.
 * Release sends the chosen enemy IDs to the server as request 100, or sends request 101 when there
 * are none. RequestFromClient rebuilds the target list from those IDs and releases again on the
 * receiving side. Any role other than client broadcasts and plays the taunt effect.
 * ExecuteSpellCallback, on non-clients, spawns one taunt instance per taunt-susceptible target,
 * reports them in network message 120 and charges EP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public class TauntSpellCharge : SpellCharge
    {
        /// <summary>
        /// White-flash strength. It only matters while positive: during the cast Update lowers it
        /// by 0.05 per tick and clears the effect once it reaches zero, so a value of 1 fades over
        /// 20 ticks.
        /// </summary>
        public float fFlashGrade;
        public int iFlashDir = 1;
		/// <summary>
		/// Detach compares the owner's render colour with this value to decide whether the colour
		/// is still the spell's own and should be reset.
		/// </summary>
		public Color cFlashCol = Color.PaleGoldenrod;

        public int iNetworkCounter;
        /// <summary>
        /// Enemies the spell will affect. The local player fills it through UpdateTargets, and the
        /// receiving side fills it from IDs in RequestFromClient. Release and ExecuteSpellCallback
        /// read it. UpdateTargets may replace the list object itself, not only its contents.
        /// </summary>
        public List<Enemy> lxTargets = new List<Enemy>();

        public TauntSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
			// Only the first charge level costs EP; the other entries are zero.
			// ExecuteSpellCallback indexes this list with iChargeLevel - 1.
			liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_Taunt_EPCost), 0, 0, 0, 0 };
            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Taunt;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;
            this.bChangeDirectionAllowed = true;
            this.OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            // Cleared first so that a request with no valid IDs leaves an empty target list.
            lxTargets.Clear();

            if (byInstructionID == 100)
            {
                byte byEnemyCount = afParams.Length > 0 ? (byte)afParams[0] : (byte)0;
                // The payload is a count followed by enemy IDs, and the count is clamped to the
                // IDs actually present. For example, {2, 14, 30} yields two IDs, while {5, 14}
                // yields only one.
                int iEnemyCount = Math.Min(byEnemyCount, Math.Max(afParams.Length - 1, 0));
                for (int i = 0; i < iEnemyCount; i++)
			    {
                    ushort iEnemyID = (ushort)afParams[i + 1];
                    // IDs of enemies that are no longer in the enemy list are dropped without
                    // error.
                    if (Program.game.dixEnemyList.ContainsKey(iEnemyID))
                    {
                        lxTargets.Add(Program.game.dixEnemyList[iEnemyID]);
                    }
			    }
                // Release returns early if the spell is already cast or casting, so a repeated
                // request does nothing.
                Release();
            }
            else if (byInstructionID == 101)
            {
                Release();
            }
        }

		public override void Update()
        {
            base.Update();

            if (bInCast)
            {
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
            }
            else
            {
                // Only the local player predicts targets while charging; other copies receive the
                // target list through request 100.
                if (xOwnerView == CAS.LocalPlayer)
                {
                    UpdateTargets();
                }
            }   
        }

        //called locally and/or predictedly, doesn't need to match 100% with sever, just for visual feedback
        public void UpdateTargets()
        {
            List<Enemy> xEnemyEligible = Program.game._Enemies_GetEnemiesByDistanceToHitbox(xOwnerView.xEntity.xTransform.v2Pos,
																				SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_EffectRange), true);

            List<Enemy> xOneTimeTarget = new List<Enemy>();

            //find enemies inside the radius
            for (int i = 0; i < xEnemyEligible.Count; i++)
            {
                float fRadiansToEnemy = Utility.Vector2ToRadians(Utility.Normalize(xEnemyEligible[i].xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos));
                float fPlayerBeingFacedRadians = Utility.Vector2ToRadians(Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection));

				// With half-width h and angle difference d, the enemy is outside the cone when h <
				// d < 2π − h. The upper bound keeps enemies whose angle lies just across the wrap
				// point, where d comes out close to 2π.
				if (MathHelper.Distance(fRadiansToEnemy, fPlayerBeingFacedRadians) > SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_EffectRadius) / 2f 
                    && MathHelper.Distance(fRadiansToEnemy, fPlayerBeingFacedRadians) < MathHelper.TwoPi - SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_EffectRadius) / 2f) 
                {
                    // Decrementing i after removal keeps the loop from skipping the element that
                    // moves into slot i.
                    xEnemyEligible.RemoveAt(i--);
                } 
                else 
                {
                    // Taunt-immune enemies are set aside so they never use up a target slot, and
                    // they are appended after the cap is applied.
                    if (xEnemyEligible[i].xBaseStats.bTauntImmune)
                    {
                        xOneTimeTarget.Add(xEnemyEligible[i]);
                        xEnemyEligible.RemoveAt(i--);
                    }
                }           
            }


			// Target cap grows linearly with spell level. For instance, a base of 2 and 1 per
			// level at level 3 gives 5.
			int iMaxTargets = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_Taunt_BaseMaxTargets) +
							  SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelMaxTargets) * iSpellLevel;

			if (iMaxTargets >= xEnemyEligible.Count)
			{
				// When everything fits, lxTargets becomes the eligible list object itself, in the
				// order the range query returned it.
				lxTargets = xEnemyEligible;
			}
			else {
				lxTargets.Clear();
				// Otherwise only the first iMaxTargets entries of that order are kept.
				for (int i = 0; i < iMaxTargets; i++)
				{
					lxTargets.Add(xEnemyEligible[i]);
				}
			}


            //Add one time targets

            for (int i = 0; i < xOneTimeTarget.Count; i++)
            {
                lxTargets.Add(xOneTimeTarget[i]);
            }
        }

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            if (byInstructionID == 1)
            {
                // Instruction 1 releases the spell only on the copy that is local or on the
                // server.
                if (bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                {
                    // Instruction 2 syncs the charge level on remote copies; passing false stops
                    // the level change from being sent again.
                    this.EnterNewLevel((int)afParams[0], false);
                }
            }

            else if (byInstructionID == 102)
            {
				// Instruction 102 carries the facing direction chosen by the releaser, so the
				// effect plays the same way on every client.
				DoEffect((byte)afParams[0]);
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();
            // The colour is reset only if it is still the flash colour, which leaves colour
            // changes made by other code untouched.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);
            // Animation ID is 520 plus the facing direction. Playback speed is 1 + (1 −
            // fChargeSpeedModifier), so a modifier of 0.8 plays at 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));

            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air,
                                                                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // The charge balls share the owner's transform so they follow the owner, and they are
            // drawn one height unit above the owner.
            this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;

            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Guards against a second release once the cast has begun or finished.
            if (bCasted || bInCast)
            {
                return;
            }
            else
            {
                base.Release();

                if (lxTargets.Count > 0)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(920 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                    // Layout matches what RequestFromClient parses: the count, then each enemy ID
                    // as a float. Targets with IDs 14 and 30 give {2, 14, 30}.
                    float[] finit = new float[lxTargets.Count + 1];
                    finit[0] = lxTargets.Count;
                    for (int i = 0; i < lxTargets.Count; i++)
                    {
                        finit[i + 1] = lxTargets[i].iID;
                    }
                    this.SendServerRequest(100, SequenceChannel.Input_2, finit);
                }
                else
                {
					xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(920 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    this.SendServerRequest(101, SequenceChannel.Input_2, new float[0]);
                }

                // On the server, host or offline, the effect is broadcast with instruction 102 and
                // played locally; pure clients wait for the 102 instruction instead.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    SendClientInstruction(102, new float[] { xOwnerView.xEntity.byAnimationDirection });
                    DoEffect(xOwnerView.xEntity.byAnimationDirection);
                }

                Abort();
            }
        }

        public void DoEffect(byte byDir)
        {
			// The visible taunt effect is a watcher bound to the owner and the given direction.
			Program.game._EntityMaster_AddWatcher(new Watchers.TauntEffectWatcher(xOwnerView, byDir), true);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public override void ExecuteSpellCallback()
        {    
            // Marking the spell as cast makes any later Release call return immediately.
            bCasted = true;           
            Program.game.xSoundSystem.PlayCue("BaseEffect", xOwnerView.xEntity.xTransform);
            if (xOwnerView.xViewStats.bIsMale)
            {
                Program.game.xSoundSystem.PlayCue("MaleShout", xOwnerView.xEntity.xTransform);
            }
            else
            {
                Program.game.xSoundSystem.PlayCue("FemaleShout", xOwnerView.xEntity.xTransform);
            }

            // With no targets, only the sounds play. A player with the utility-flow talent also
            // loses one from iUtilityFlowCount. No EP is charged in this case.
            if (lxTargets.Count == 0)
            {
                if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
                {
                    xOwnerView.xEntity.iUtilityFlowCount--;
                }
                return;
            }
            else
            {
                // Clients stop here, so taunt instances, message 120 and the EP charge happen only
                // on non-client roles.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

				for (int i = 0; i < lxTargets.Count; i++)
				{
					// Taunt-immune targets are never taunted. Four enemy types show an emote first
					// (dots or a question mark); other immune targets are simply removed.
					if (lxTargets[i].xBaseStats.bTauntImmune)
					{
						if (lxTargets[i].enType == EnemyCodex.EnemyTypes.Guardian || lxTargets[i].enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
						{
							//Boss ani
							SortedAnimated saBossReaction =
                             Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots,
                                                                                                                 RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
							saBossReaction.xRenderComponent.xTransform = saBossReaction.xTransform = lxTargets[i].xTransform;
							// The offset places the emote at the enemy's damage-number point
							// relative to the enemy's position.
							saBossReaction.xRenderComponent.v2OffsetRenderPos = lxTargets[i].v2DamageNumberPos - lxTargets[i].xTransform.v2Pos;
						}
						else if (lxTargets[i].enType == EnemyCodex.EnemyTypes.MtBloom_Larva || lxTargets[i].enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
						{
							//Boss ani
							SortedAnimated saBossReaction =
                             Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question,
                                                                                                                 RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
							saBossReaction.xRenderComponent.xTransform = saBossReaction.xTransform = lxTargets[i].xTransform;
							saBossReaction.xRenderComponent.v2OffsetRenderPos = lxTargets[i].v2DamageNumberPos - lxTargets[i].xTransform.v2Pos;
						}
						

						//Dont actually affect boss with the taunt
						lxTargets.RemoveAt(i--);
					}
                }

				// MaxValue marks "not yet set" so that only the first spawned instance's ID is
				// recorded for message 120.
				ushort iFirstInstanceID = ushort.MaxValue;
                foreach (Enemy xTarget in lxTargets)
                {
                    // Any taunt already active on the enemy is broken first, so each enemy ends up
                    // with the new instance only.
                    _Spells_TauntInstance xInstance = _Spells_TauntInstance.GetActiveInstanceOfEnemy(xTarget);
                    if (xInstance != null)
                    {
                        xInstance.Break();
                    }
                    byte byPlayerNumber = xOwnerView.xEntity.byPlayerNumberOnServer;
                    ushort iEnemyID = xTarget.iID;
					int iLevel = iSpellLevel;
                    // Init floats are the enemy ID, the player number on the server and the spell
                    // level.
                    _Spells_TauntInstance xNewInstance = (_Spells_TauntInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Support_Taunt, xOwnerView.xEntity, xTarget.xTransform.v2Pos,
																							false, new float[] { iEnemyID, byPlayerNumber, iLevel });
                    xNewInstance.xPlayer = xOwnerView;
                    xNewInstance.xEnemy = xTarget;
                    xNewInstance.iPowerLevel = iSpellLevel;
                    xNewInstance.Spawn();
					
					if (iFirstInstanceID == ushort.MaxValue)
					{
						iFirstInstanceID = xNewInstance.iID;
					}
                }

            
                // Only the Server role sends message 120: byte 120, level, player number, target
                // count as a byte, each target ID, then the first instance ID.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();

                    xMessage.Write((byte)120);
                    xMessage.Write((byte)iSpellLevel);
                    xMessage.Write(xOwnerView.xEntity.byPlayerNumberOnServer);
                    xMessage.Write((byte)lxTargets.Count);
                    for (int i = 0; i < lxTargets.Count; i++)
                    {
                        xMessage.Write(lxTargets[i].iID);
                    }
					xMessage.Write(iFirstInstanceID);

                    Program.game._Network_SendMessage(xMessage, SequenceChannel.PrioritySpells_20, NetDeliveryMethod.ReliableOrdered);
                }
                
                // With the cost list set in the constructor, only a level-1 charge removes EP.
                xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            }   
        }
    }
}
