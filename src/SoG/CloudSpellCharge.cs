/*
 * Drives the charge-up and release of the cloud summon spell. Enter starts the charging pose and
 * the power-ball effect. Update raises the charge level on a timer while the owner has enough EP,
 * and each new level runs EnterNewLevel to add stronger poses, glows and effects. From level 3 on,
 * Update also pulses a white flash on the owner, and once bInCast is set it fades that flash out
 * instead. Release plays the release pose and sends instruction 1; ExecuteSpellCallback, skipped
 * on network clients, spawns the cloud, tunes it by charge level, books the EP block and marks the
 * charge as cast with instruction 3.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class CloudSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current white-flash strength written to the FlashWhite shader's WhiteGrade parameter;
        /// Update pulses it up and down from level 3 and fades it by 0.05 per update once casting.
        /// </summary>
        public float fFlashGrade = 0;
        /// <summary>
        /// Pulse direction for fFlashGrade: 1 while rising toward the level's top bound, -1 while
        /// falling toward 0.05.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied to the owner during the pulse; Detach compares the owner's colour to it to
        /// tell whether the tint is still this charge's own before restoring white.
        /// </summary>
        public Color cFlashCol = Color.PaleGoldenrod;

        /// <summary>
        /// A charge held at one power level, used to read the costs of a summon already out.
        /// </summary>
        public CloudSpellCharge(int iPowerLevel) : this(iPowerLevel, iPowerLevel, 1f)
        {
        }

        public CloudSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Index i holds the EP cost of charge level i+1, read from SpellVariable. The trailing
            // 0 is what Update reads when a level-4 charge may rise to 5, and what
            // ExecuteSpellCallback books for a level-5 cast.
            liSPCosts = new List<int> 
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL4),
                0
            };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Wind_SummonCloud;
            this.iMaxChargeLevel = iMaxChargeLevel;

            bIsMagicSpell = true;
            // OnConstructed runs last, after costs, base spell, cap and magic flag are in place.
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Levels 2 to 4 each switch the owner to a charging pose and move the power balls to
            // animation level minus one; levels 3 to 5 add a glow; only level 4 adds the red buff
            // effect.
            if (iLevel == 2)
            {
                // The pose change runs only on the local or server side and only when the owner's
                // current move can be cancelled; the animation id is 528 offset by
                // byAnimationDirection.
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Slows the owner's animation to 0.7; Update then raises it by 0.005 per update
                // while it is below 1.1, which takes about 80 updates.
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The power balls' elapsed ticks are saved and put back after the switch, so the
                // new ball animation carries on from the same point instead of starting over. This
                // needs the xefPowerBalls effect created in Enter.
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;
            }
            else if (iLevel == 3)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;

                // A new glow partial replaces the reference held in xGlowPartial and is added to
                // the owner; levels 4 and 5 build the same glow with the fourth argument raised to
                // 2 and 3 and different extra info.
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f * 1 / 15f, 0.1f * 1 / 15f), 0f, 1, 1f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                this.xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f * 1 / 15f, 0.1f * 1 / 15f), 0f, 2, 1f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;
                // The red buff effect shares the owner's transform so it follows the owner, draws
                // one unit of virtual height above it, and is kept in lxAttachedEffects with the
                // power balls.
                SortedAnimated xSE = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSE.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                xSE.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                this.lxAttachedEffects.Add(xSE);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f * 1 / 15f, 0.1f * 1 / 15f), 0f, 3, 1f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // bSend is true when Update reaches the level locally and false when a server
            // instruction replays it on another side.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            //flash for last three levels
            if (this.bInCast)
            {
                // While casting, the pulse stops and any remaining flash fades by 0.05 per update,
                // and the shader is cleared once the grade reaches zero. The return below skips
                // leveling and pulsing for the rest of the cast.
                if (fFlashGrade > 0.0f)
                {
                    this.fFlashGrade -= 0.05f;
                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                    if (this.fFlashGrade <= 0)
                    {
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }

                return;
            }

            // Level-up rule: the counter must pass 25 times fChargeSpeedModifier (more than 25 at
            // 1.0), the cap must not be reached, this must be the local or server side, and the
            // owner's EP must cover liSPCosts[iChargeLevel]. For example, at level 1 this reads
            // index 1, the level-2 cost.
            if (this.iCounter > 25.0f * this.fChargeSpeedModifier && this.iChargeLevel < iMaxChargeLevel && this.bLocalOrServer
                    && this.xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
            {
                this.iChargeLevel++;
                // Resetting the counter makes each level wait the full interval again.
                this.iCounter = 0;
                this.EnterNewLevel(this.iChargeLevel, true);
            }

            if (iChargeLevel >= 2)
            {
                // Ramps the animation speed back up from the 0.7 set on reaching level 2.
                if (this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
            }

            if (iChargeLevel >= 3)
            {
                // Pulse bounds and step per update by level: level 3 swings 0.05 to 0.2 by 0.01
                // (15 updates each way), level 4 to 0.3 by 0.015, level 5 to 0.4 by 0.02 (about 18
                // updates each way).
                float topBoundary = 0.2f;
                float bottomBoundary = 0.05f;
                float multiplier = 0.01f;

                if (iChargeLevel == 4)
                {
                    topBoundary = 0.3f;
                    multiplier = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    topBoundary = 0.4f;
                    multiplier = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += multiplier;
                    // An overshoot is clamped to the bound before the direction flips, so the
                    // grade stays inside the range.
                    if (fFlashGrade > topBoundary)
                    {
                        iFlashDir = -1;
                        fFlashGrade = topBoundary;
                    }
                }
                else
                {
                    fFlashGrade -= multiplier;
                    if (fFlashGrade < bottomBoundary)
                    {
                        iFlashDir = 1;
                        fFlashGrade = bottomBoundary;
                    }
                }

                // Setting cColor to cFlashCol here is what Detach later checks before restoring
                // white.
                this.xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 comes from Release and makes other sides release too. Instruction 2
            // replays a level change with bSend false. Instruction 3 comes from
            // ExecuteSpellCallback and marks the charge as cast. The local or server side ignores
            // 1 and 2.
            if (byInstructionID == 1)
            {
                if (!this.bLocalOrServer)
                {
                    this.Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!this.bLocalOrServer)
                {
                    this.EnterNewLevel((int)afParams[0], false);
                }
            }
            else if (byInstructionID == 3)
            {
                this.bCasted = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // The tint and shader are undone only if the owner's colour still equals cFlashCol;
            // after OnAnimationCallback has set it to White, they are left as they are.
            if (this.xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // Starts the charge pose, 520 offset by direction, at speed 1 + (1 -
            // fChargeSpeedModifier): a modifier of 0.8 plays it at 1.2, and 1.0 plays it at normal
            // speed.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - this.fChargeSpeedModifier));
            // The power-ball effect must exist before EnterNewLevel runs for levels 2 to 4, which
            // switch its animation. It follows the owner's transform one unit of height above and
            // is tracked in lxAttachedEffects.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            this.lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Once ExecuteSpellCallback or instruction 3 has set bCasted, a later Release does
            // nothing, so the release pose and instruction 1 are not repeated.
            if (this.bCasted)
            {
                return;
            }
            base.Release();

            SendClientInstruction(1);

            // The release pose, 532 offset by direction, plays at the owner's cast speed factor
            // and is followed by Abort.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            this.Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // From level 2 up, each animation callback flashes the owner, resets its tint to white
            // and spawns the back and front cast effects at the owner's position, raised by the
            // owner's virtual height. Level 1 casts get none of this.
            if (this.iChargeLevel >= 2)
            {
                this.xOwnerView.xEntity.SetWhateverFlash(10, 5);
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight; 
            }
        }

        //From here do casting
        public override void ExecuteSpellCallback()
        {
            // Network clients never spawn the cloud; the server or a local game does it and then
            // tells clients with instruction 3.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            int iLevel = this.iChargeLevel;
            float fVelocity = 3f;

            // Spawn offset from the owner by facing: 1 gives (6, 3), 2 gives (0, 4), 3 gives (-6,
            // 3), and any other value keeps (0, -8).
            Vector2 v2Offset = new Vector2(0, -8);
            if (this.xOwnerView.xEntity.byAnimationDirection == 1)
            {
                v2Offset = new Vector2(6, 3);
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 2)
            {
                v2Offset = new Vector2(0, 4);
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 3)
            {
                v2Offset = new Vector2(-6, 3);
            }
            // Level 2 and above launch the cloud at speed 4 instead of 3.
            if (this.iChargeLevel >= 2)
            {
                fVelocity = 4.0f;
            }

            // The instance is created as spell type 400 and cast to _Spells_CloudInstance; its
            // init floats are the owner's virtual height and the charge level.
            _Spells_CloudInstance xSpell = (_Spells_CloudInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)400, this.xOwnerView.xEntity, this.xOwnerView.xEntity.xTransform.v2Pos + v2Offset, true, new float[]
            {
                this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight,
                iLevel
            });
            xSpell.iOwnerMATK = this.xOwnerView.xEntity.xBaseStats.iMATK;
            xSpell.iSpellLvl = this.iSpellLevel;
            // SetInfo runs after the owner's MATK and spell level are copied in and before the
            // power and charge levels are set.
            xSpell.SetInfo();
            xSpell.iPowerLevel = xSpell.iChargeLevel = this.iChargeLevel;
            // The attack collider takes the owner's current collider layers.
            xSpell.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            
            // Extra armor penetration is added only for levels 2, 3 and 4; levels 1 and 5 keep the
            // instance's own value.
            if (iLevel == 2)
            {
                xSpell.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            }
            else if (iLevel == 3)
            {
                xSpell.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            }
            else if (iLevel == 4)
            {
                xSpell.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
            }
            
            // From level 2 the cloud draws 10 higher and its attack collider is marked large.
            // Levels 3 and 4 also shift its animation by 10 or 20 ids, recorded in iAnimPlus.
            if (this.iChargeLevel >= 2 )
            {
                xSpell.xRenderComponent.v2OffsetRenderPos.Y -= 10;
                xSpell.xAttackPhaseEnemy.lxCurrentColliders[0].bIsLarge = true;
            }
            if (this.iChargeLevel == 3)
            {
                xSpell.xRenderComponent.SwitchAnimation((ushort)(xSpell.xRenderComponent.iActiveAnimation + 10), Animation.CancelOptions.IgnoreIfPlaying);
                xSpell.iAnimPlus = 10;
            }
            if (this.iChargeLevel == 4)
            {
                xSpell.xRenderComponent.SwitchAnimation((ushort)(xSpell.xRenderComponent.iActiveAnimation + 20), Animation.CancelOptions.IgnoreIfPlaying);
                xSpell.iAnimPlus = 20;
            }

            xSpell.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Summon;
            xSpell.xSpellOwner = this.xOwnerView.xEntity;
            xSpell.fVelocity = fVelocity;
            xSpell.v2Direction = Utility.AnimationDirectionToVector2(this.xOwnerView.xEntity.byAnimationDirection);
            xSpell.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.bReSortHeight = true;
            // Books an EP block of liSPCosts[iChargeLevel - 1] against the base spell: a level-1
            // cast uses the first cost, and a level-5 cast uses the trailing 0.
            this.xOwnerView.xEntity.xBaseStats.AddSPBlock(this.liSPCosts[this.iChargeLevel - 1], this.enBaseSpell);
            // bCasted makes any later Release return early, and instruction 3 sets it on clients.
            this.bCasted = true;
            SendClientInstruction(3);
        }
    }
}
