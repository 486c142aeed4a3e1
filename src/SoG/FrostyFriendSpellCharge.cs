/*
 * Charges the Frosty Friend summon while the owner holds the spell, then spawns it. Update counts
 * frames and, on the local or server side, raises the charge level once the counter passes its
 * threshold and the owner has the EP for the next level. Each new level goes through
 * EnterNewLevel, which adds animations, glow and attached effects. Remote copies follow the
 * authority through InstructionsFromServer: 1 releases, 2 sets the level and 3 marks the spell as
 * cast. On a non-client, ExecuteSpellCallback creates the summon at the current level and blocks
 * that level's EP cost. It then sets bCasted, which makes later Release calls do nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class FrostyFriendSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength of the white flash shader. From level 3 Update pulses it between a minimum and
        /// maximum. Once casting starts, Update lowers it by 0.05 per frame until it reaches zero.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Pulse direction: +1 while fFlashGrade rises and -1 while it falls. Update flips it at
        /// each bound.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint that Update puts on the owner while pulsing. Detach compares the owner's colour
        /// with it to tell whether the pulse tint is still applied.
        /// </summary>
        public Color cFlashCol = Color.Azure;

        /// <summary>
        /// A charge held at one power level, used to read the costs of a summon already out.
        /// </summary>
        public FrostyFriendSpellCharge(int iPowerLevel) : this(iPowerLevel, iPowerLevel, 1f)
        {
        }

        public FrostyFriendSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Entry n-1 is the EP for charge level n. Update checks EP against the entry at the
            // current level before stepping up, and ExecuteSpellCallback blocks the entry at level
            // minus one. Level 2, for example, uses EPL2 both ways. The trailing 0 makes the step
            // from 4 to 5 need no EP. A max level above 5 would index past these five entries.
            liSPCosts = new List<int>()
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FrostyFriend_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FrostyFriend_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FrostyFriend_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FrostyFriend_EPL4),
                0
            };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Ice_FrostyFriend;
            this.iMaxChargeLevel = iMaxChargeLevel;
            bIsMagicSpell = true;
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Only the local or server side switches the owner's body animation, and only
                // while its move can be cancelled. The animation id is 528 plus the facing
                // direction.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                // Slows the owner's animation. From 0.7, Update adds 0.005 per frame until it
                // passes 1.1, which takes about 80 frames.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                AnimatedRenderComponent xBallRender = xefPowerBalls.xRenderComponent as AnimatedRenderComponent;
                // Keeps the power-ball animation's elapsed ticks across the switch, so the new
                // level's balls continue from the same point instead of restarting.
                float fTicks = xBallRender.fPassedTicks;
                xBallRender.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xBallRender.fPassedTicks = fTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                AnimatedRenderComponent xBallRender = xefPowerBalls.xRenderComponent as AnimatedRenderComponent;
                float fTicks = xBallRender.fPassedTicks;
                xBallRender.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                xBallRender.fPassedTicks = fTicks;

                // Levels 3, 4 and 5 each add another glow built with these parameters. The fourth
                // argument rises 1, 2, 3 and the extra info grows per level.
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 1, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                AnimatedRenderComponent xBallRender = xefPowerBalls.xRenderComponent as AnimatedRenderComponent;
                float fTicks = xBallRender.fPassedTicks;
                xBallRender.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                xBallRender.fPassedTicks = fTicks;

                // The buff effect shares the owner's transform so it moves with them, sits one
                // unit above them in virtual height, and joins the other attached effects.
                SortedAnimated xBuffEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBuffEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xBuffEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                lxAttachedEffects.Add(xBuffEffect);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 3, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.Azure, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // Called after the per-level visuals, for every level, including levels that add no
            // visuals.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            // While casting, no further levels are gained. Only the flash fades out: from 0.4 at
            // 0.05 per frame it takes 8 frames, then the effect is cleared.
            if (bInCast)
            {
                if (fFlashGrade > 0f)
                {
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0f)
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
                return;
            }

            // The threshold scales with the speed modifier: at 1.0 a level is gained when the
            // counter exceeds 25. Only the authority steps the level, and it passes bSend true.
            // The counter resets so each level needs its own full wait.
            if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }

            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;

            // Level 3 pulses between 0.05 and 0.2 in steps of 0.01, about 15 frames each way.
            // Level 4 raises the peak to 0.3 with step 0.015, and level 5 to 0.4 with step 0.02.
            // On overshoot the grade is clamped to the bound and the direction flips.
            if (iChargeLevel >= 3)
            {
                float fMaxGrade = 0.2f;
                float fMinGrade = 0.05f;
                float fGradeStep = 0.01f;
                if (iChargeLevel == 4)
                {
                    fMaxGrade = 0.3f;
                    fGradeStep = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMaxGrade = 0.4f;
                    fGradeStep = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += fGradeStep;
                    if (fFlashGrade > fMaxGrade)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMaxGrade;
                    }
                }
                else
                {
                    fFlashGrade -= fGradeStep;
                    if (fFlashGrade < fMinGrade)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMinGrade;
                    }
                }

                // Applied every frame, so the tint and shader stay on even if something else
                // resets them.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 releases and 2 syncs the level, both on remote copies, and 3 marks the
            // spell as cast.
            if (byInstructionID == 1)
            {
                if (!bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                    EnterNewLevel((int)afParams[0], false);
            }
            else if (byInstructionID == 3)
            {
                bCasted = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // Resets the tint and shader only if the owner still wears cFlashCol. A colour changed
            // elsewhere, such as the white set in OnAnimationCallback, is left as is.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // Starts the per-direction charge animation (520 plus the facing direction) with speed
            // 1 + (1 - fChargeSpeedModifier). A modifier of 0.8 gives 1.2, and 1.0 gives normal
            // speed.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));

            // The power balls follow the owner through their shared transform. EnterNewLevel
            // switches their animation as levels rise, so Enter must run before any level change.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Ice, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Once the summon has been cast, releasing does nothing, so the cast is not undone or
            // replayed.
            if (bCasted) return;

            base.Release();
            // Instruction 1 makes remote copies call Release too. The release animation (532 plus
            // the facing direction) plays before Abort.
            SendClientInstruction(1);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Level 1 casts get no flash or cast effects. The two effects are placed at the
            // owner's position, lifted by the owner's virtual height.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Ice_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            // Only the host or a single-player game creates the summon. Clients learn of the cast
            // through instruction 3.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return;

            Game1 xGame = Program.game;

            // If this owner already has an active Frosty Friend, it returns before spawning,
            // blocking EP or setting bCasted. This allows only one summon per owner.
            foreach (ISpellInstance xSpell in xGame.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                {
                    _Spells_FrostyFriendInstance xExisting = xSpell as _Spells_FrostyFriendInstance;
                    if (xExisting.xSpellOwner == xOwnerView.xEntity) return;
                }
            }

            // Spawn offset by facing: (0,-8) for direction 0, (6,3) for 1, (0,4) for 2 and (-6,3)
            // for 3. It is scaled by 5 at spawn, so direction 1 places the summon 30 right and 15
            // down.
            Vector2 v2Offset = new Vector2(0f, -8f);
            if (xOwnerView.xEntity.byAnimationDirection == 1) v2Offset = new Vector2(6f, 3f);
            else if (xOwnerView.xEntity.byAnimationDirection == 2) v2Offset = new Vector2(0f, 4f);
            else if (xOwnerView.xEntity.byAnimationDirection == 3) v2Offset = new Vector2(-6f, 3f);

            // The static check uses the unscaled offset with radius 3. If that point is blocked,
            // the offset becomes (1,0), which places the summon 5 units to the right.
            if (Program.game._CollisionMaster_CheckVsStatic(xOwnerView.xEntity.xTransform.v2Pos + v2Offset, 3f, xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers))
                v2Offset = new Vector2(1f, 0f);

            // A summon starts at full health (1) unless the owner's view stats hold a stored
            // fraction for this summon type.
            float fHPPercentage = 1f;
            if (xOwnerView.xViewStats.denfHPOfSummons.ContainsKey(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend))
                fHPPercentage = xOwnerView.xViewStats.denfHPOfSummons[SpellCodex.SpellTypes._Magic_Ice_FrostyFriend];

            _Spells_FrostyFriendInstance xFriend = (_Spells_FrostyFriendInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2Offset * 5f, true, iChargeLevel, fHPPercentage);
            xFriend.fHPPercentage = fHPPercentage;
            xFriend.xSpellOwner = xOwnerView.xEntity;
            xFriend.iOwnerMATK = xOwnerView.xEntity.xBaseStats.iMATK;
            xFriend.iSpellLvl = iSpellLevel;
            xFriend.xOwnerView = xOwnerView;
            xFriend.iPowerLevel = iChargeLevel;
            // Every field it may read is assigned before CreateSummon. The owner is assigned again
            // afterwards.
            xFriend.CreateSummon(false);
            xFriend.xSpellOwner = xOwnerView.xEntity;
            xFriend.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            xFriend.xRenderComponent.bReSortHeight = true;

            // Blocks the EP of the level reached. Setting bCasted makes later Release calls return
            // early, and instruction 3 sets the same flag on clients.
            xOwnerView.xEntity.xBaseStats.AddSPBlock(liSPCosts[iChargeLevel - 1], enBaseSpell);
            bCasted = true;
            SendClientInstruction(3);
        }
    }
}
