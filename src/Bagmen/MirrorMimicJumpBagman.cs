/*
 * Runs a scripted jumping attack in which a mimic effect leaps through a list of target points and
 * sends out eight shockwave spells on each landing. When the role is not client, 16 random points
 * inside a home rectangle plus one fixed end point are picked and a block of spell IDs is
 * reserved; a server also sends both as instruction 3, which clients use to rebuild the same list.
 * Update advances a per-frame state machine (wait, prepare, fly, bash), and animation events
 * forwarded from the owner effect drive takeoff, landing and the turn to the next target. Activate
 * reads the first target, so the list must be filled before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    /// <summary>
    /// Owns one animated effect and its shadow and acts as that effect's animation-event listener.
    /// </summary>
    public class MirrorMimicJumpBagman : Bagman
    {
        /// <summary>
        /// Update branches on Chillin, SuperAttackPrepare and SuperAttackFlying; the animation
        /// callback sets SuperAttackFlying, SuperAttackBash is set in Update, and TakingDamage is
        /// set after the last landing.
        /// </summary>
        public enum Action : int
        {
            Chillin = 0,
            Walkin = 1,
            NormalAttack = 2,
            TakingDamage = 3,
            GettingEnraged = 4,
            SuperAttackPrepare = 5,
            SuperAttackFlying = 6,
            SuperAttackBash = 7,
            WaitingFinalBash = 8,
            Finish = 9
        }
        /// <summary>
        /// Instruction ID 3, which carries the jump targets, is handled in OnInstruction as a plain
        /// number.
        /// </summary>
        public enum Instruction : byte
        {
            ACTIVATE = 0,
            DEACTIVATE = 1,
        }
        /// <summary>
        /// Update returns at once until this is true.
        /// </summary>
        public bool bActive;
        /// <summary>
        /// Frame counter for the current action, reset to 0 whenever the action changes.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// FillJumpTargets draws from this, so it must be assigned before targets are filled.
        /// </summary>
        public Random rand;
        public SortedAnimated xOwner;
        /// <summary>
        /// Frames still to catch up on a client, set from instruction 3 and capped at 12; each
        /// Update while it is positive runs one extra nested update.
        /// </summary>
        public int iClientDelayToCover;
        /// <summary>
        /// Guards the catch-up step so the nested Update call does not start another nested call.
        /// </summary>
        bool bInExtraUpdate;
        public int iShockwaveDamage = 18;
        /// <summary>
        /// Random targets fall inside this area, x from 113 to 533 and y from 144 to 282.
        /// </summary>
        Rectangle recHomeRectangle = new Rectangle(113, 144, 420, 138);
        public int iSpawnStuffInterval = 480;

        /// <summary>
        /// Invoked once, on the landing that leaves one or no targets in the list.
        /// </summary>
        public Utility.BaseFunction delRunOnFinish;
        /// <summary>
        /// Start point for the linear flight toward the current first target.
        /// </summary>
        public Vector2 v2ThisSuperJumpOrigin;
        public StaticRenderComponent xShadow;
        /// <summary>
        /// First ID of the reserved block; each landing uses 8 IDs and then advances this by 8.
        /// </summary>
        public ushort iShockwaveSpellID;
        bool bClientHasReceivedTargets;

        /// <summary>
        /// Creates the effect off to the left at (-320, 150) and forwards its animation events to
        /// this object. The shadow is registered on the shadow layer but hidden until takeoff.
        /// </summary>
        public MirrorMimicJumpBagman()
        {
            Vector2 v2Pos = new Vector2(-320, 150);
            xOwner = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeMiniMimic_SuperJumpFiestaVersion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xOwner.xForwardAnimationEventsTo = this;
            xOwner.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Ancient Mimic/Stage 1/SuperJump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
            xShadow.fAlpha = 0;
        }

        public List<Vector2> lv2SuperJumpTargets = new List<Vector2>();

        /// <summary>
        /// Builds 17 targets: 16 random points in the home rectangle, followed by the fixed end
        /// point (320, 150).
        /// </summary>
        public void FillJumpTargets()
        {
            lv2SuperJumpTargets.Clear();
            for (int i = 0; i < 16; ++i)
            {
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, rand);
                lv2SuperJumpTargets.Add(v2Pos);
            }
            lv2SuperJumpTargets.Add(new Vector2(320, 150));
        }
        /// <summary>
        /// Clients skip the random fill and reuse the current list, which OnInstruction has just
        /// rebuilt from the server's data.
        /// </summary>
        public void PrepareUltraJumpFiesta()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                FillJumpTargets();
            }
            PrepareUltraJumpFiesta(lv2SuperJumpTargets);
        }
        /// <summary>
        /// Reserves Count * 8 spell IDs, one per shockwave per landing; for 17 targets that is 136
        /// IDs. The server payload is [first ID, count, x0, y0, x1, y1, ...], so 17 targets give 36
        /// floats.
        /// </summary>
        public void PrepareUltraJumpFiesta(List<Vector2> lv2Targets)
        {
            lv2SuperJumpTargets = lv2Targets;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iShockwaveSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)(lv2SuperJumpTargets.Count * 8);
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] afVars = new float[lv2SuperJumpTargets.Count * 2 + 2];
                afVars[0] = iShockwaveSpellID;
                afVars[1] = lv2SuperJumpTargets.Count;
                for (int i = 0; i < lv2SuperJumpTargets.Count; ++i)
                {
                    afVars[2 + i * 2] = lv2SuperJumpTargets[i].X;
                    afVars[3 + i * 2] = lv2SuperJumpTargets[i].Y;
                }
                SendNetworkInstruction(true, 3, afVars);
            }
        }

        /// <summary>
        /// Spawns iAmountMos shockwaves at the effect's position, with IDs iSpellIDStart + sh so
        /// that host and clients create matching spells. Indices 0 to 3 move along the axes
        /// (negative Y, +X, +Y, -X) and 4 to 7 along normalized diagonals. Any index of 8 or more
        /// uses the last diagonal.
        /// </summary>
        public void CreateShockwaves(ushort iSpellIDStart, int iAmountMos, bool bUseClientDelay = true)
        {
            Program.game.xSoundSystem.PlayCue("MimicMini_Shockwave", xOwner.xTransform.v2Pos);
            for (int sh = 0; sh < iAmountMos; ++sh)
            {
                // Speed is 3, or 4 when DifficultySetting is above 1.
                float fVelocity = 3 + (CAS.DifficultySetting > 1 ? 1 : 0);
                Vector2 v2Direction = new Vector2(-1, 0);
                if (sh == 0)
                {
                    v2Direction = new Vector2(0, -1);
                }
                else if (sh == 1)
                {
                    v2Direction = new Vector2(1, 0);
                }
                else if (sh == 2)
                {
                    v2Direction = new Vector2(0, 1);
                }
                else if (sh == 3)
                {
                    v2Direction = new Vector2(-1, 0);
                }
                else if (sh == 4)
                {
                    v2Direction = Utility.Normalize(new Vector2(0.5f, 0.5f));
                }
                else if (sh == 5)
                {
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                }
                else if (sh == 6)
                {
                    v2Direction = Utility.Normalize(new Vector2(0.5f, -0.5f));
                }
                else
                {
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                }

                _EnemySpells_LinearShockwave xSpell;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xSpell = Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + sh), SpellCodex.SpellTypes._EnemySpells_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new float[] { fVelocity, v2Direction.X, v2Direction.Y }) as _EnemySpells_LinearShockwave;
                }
                else
                {
                    xSpell = Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + sh), SpellCodex.SpellTypes._EnemySpells_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new float[] { fVelocity, v2Direction.X, v2Direction.Y }) as _EnemySpells_LinearShockwave;
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Clients advance the spell by 80% of their delay, so 10 delay frames give 8.
                    // The landing call passes false and skips this.
                    if (bUseClientDelay)
                    {
                        xSpell.iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
                    }
                }
                // Each side spawns its own copy from the same ID and parameters, so per-spell
                // network updates are turned off.
                xSpell.bSendNetworkUpdates = false;
                xSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                // Player hits use a base damage of iShockwaveDamage (18 by default) with a 1.5
                // modifier and a knockback of 30.
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = iShockwaveDamage;
                xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;

                xSpell.v2Direction = v2Direction;
                xSpell.fVelocity = fVelocity;
            }
        }

        /// <summary>
        /// Places a yellow target marker that a watcher scales out over iTiming frames.
        /// </summary>
        public void SpawnIndicatorAt(Vector2 v2Pos, int iTiming)
        {
            // Fade out, and removed by a watcher
            SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeTargetFade;
            SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, en, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xAnim.xRenderComponent.cColor = Color.Yellow;
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xAnim.xRenderComponent, iTiming, 1, false), false);
        }

        public Action enCurrentAction;

        /// <summary>
        /// Event value 1 is takeoff: it starts flying from counter 0 and shows the shadow. Value 2
        /// is landing: it spawns the crash effect and the next 8 shockwaves, and ends the sequence
        /// when at most one target is left. Value 3 drops the target just reached and turns toward
        /// the next one.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                enCurrentAction = Action.SuperAttackFlying;
                iCounter = 0;
                xShadow.fAlpha = 1;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                IEffect xED12 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_SuperJumpCrash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Drawing the crash one unit below the effect's virtual height keeps it under the
                // landing sprite.
                xED12.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                xShadow.fAlpha = 0;
                CreateShockwaves(iShockwaveSpellID, 8, false);
                iShockwaveSpellID += 8;
                if (lv2SuperJumpTargets.Count <= 1)
                {
                    enCurrentAction = Action.TakingDamage;
                    xOwner.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    {                        
                        if (delRunOnFinish != null)
                        {
                            delRunOnFinish();
                        }
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                lv2SuperJumpTargets.RemoveAt(0);
                if (lv2SuperJumpTargets.Count > 0)
                {
                    Vector2 v2Dest = lv2SuperJumpTargets[0];
                    // Direction 1 is used when the next target is to the right or at the same X,
                    // and 3 when it is to the left; the jump animation is 24 + direction.
                    byte byDir = 1;
                    if (v2Dest.X < xOwner.xTransform.v2Pos.X)
                    {
                        byDir = 3;
                    }
                    v2ThisSuperJumpOrigin = xOwner.xTransform.v2Pos;
                    xOwner.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(24 + byDir));
                }
            }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)Instruction.ACTIVATE)
            {
                xOwner.xRenderComponent.AsAnimated().SwitchAnimation(1);
                iState = 10;
            }
            else if (byInstructionID == (byte)Instruction.DEACTIVATE)
            {
                // There's no deactivating
            }
            else if (byInstructionID == 3) // Prepare actual attack onto server decided coordinates
            {
                // Unpacks the server payload in the layout written by PrepareUltraJumpFiesta.
                iShockwaveSpellID = (ushort)afParams[0];
                int iAmount = (int)(afParams[1]);
                lv2SuperJumpTargets.Clear();
                for (int i = 0; i < iAmount; ++i)
                {
                    lv2SuperJumpTargets.Add(new Vector2(afParams[2 + i * 2], afParams[3 + i * 2]));
                }
                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
                PrepareUltraJumpFiesta();
            }
        }

        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            if (!bActive)
            {
                return;
            }
            // While waiting, the non-client side prepares the attack on exactly the 10th counted
            // frame.
            if (enCurrentAction == Action.Chillin)
            {
                iCounter++;
                if (iCounter == 10 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    PrepareUltraJumpFiesta();
                }
                return;
            }
            // Catch-up step: it updates the animation once more and reruns the whole Update one
            // level deep, so every frame with a pending delay advances twice. A delay of 12 means
            // the next 12 frames each run double.
            if (iClientDelayToCover > 0 && !bInExtraUpdate)
            {
                bInExtraUpdate = true;
                xOwner.xRenderComponent.Update();
                Update();
                iClientDelayToCover--;
                bInExtraUpdate = false;
            }

            iCounter++;

            if (enCurrentAction == Action.SuperAttackPrepare)
            {
                // On frame 100 the takeoff animation plays (20 + current direction), the flight
                // origin is saved, and a 30-frame marker appears at the first target.
                if (iCounter == 100)
                {
                    xOwner.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(20 + xOwner.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection));
                    v2ThisSuperJumpOrigin = xOwner.xTransform.v2Pos;
                    SpawnIndicatorAt(lv2SuperJumpTargets[0], 30);
                }
            }
            else if (enCurrentAction == Action.SuperAttackFlying)
            {
                // Flight length is 20 - 2 * difficulty frames with a floor of 15: difficulty 0
                // gives 20, 2 gives 16, and 3 gives 15 instead of 14.
                int iTotalJumpTimer = (20 - CAS.DifficultySetting * 2);
                if (iTotalJumpTimer < 15)
                {
                    iTotalJumpTimer = 15;
                }
                int iSlamEffectIn = 1;
                if (iCounter <= iTotalJumpTimer)
                {
                    // The counter is incremented before this check, so the first flight frame is
                    // already at 1/20 of the way and frame 20 of 20 lands exactly on the target.
                    float fProc = iCounter / (float)iTotalJumpTimer;
                    xOwner.xTransform.v2Pos = Vector2.Lerp(v2ThisSuperJumpOrigin, lv2SuperJumpTargets[0], fProc);
                }
                else if (iCounter == iTotalJumpTimer + iSlamEffectIn)
                {
                    // One frame after arrival the action switches to bash and the bash animation
                    // plays (28 + direction). The next target's marker lasts total + 1 + 12
                    // frames, which is 33 when the flight takes 20 frames.
                    enCurrentAction = Action.SuperAttackBash;
                    iCounter = 0;
                    xOwner.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(28 + xOwner.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection));
                    if (lv2SuperJumpTargets.Count > 1)
                    {
                        SpawnIndicatorAt(lv2SuperJumpTargets[1], iTotalJumpTimer + iSlamEffectIn + 12);
                    }

                }
            }
        }

        public int iState;
        /// <summary>
        /// Throws if the target list is empty. It faces the first target (direction 1 for right, 3
        /// for left), plays animation 12 + direction, and starts the prepare phase from counter 0.
        /// </summary>
        public void Activate()
        {
            bActive = true;
            byte byDir = 1;
            if (lv2SuperJumpTargets[0].X < xOwner.xTransform.v2Pos.X)
            {
                byDir = 3;
            }
            xOwner.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(12 + byDir));
            enCurrentAction = Action.SuperAttackPrepare;
            iCounter = 0;
        }
    }
}
