/*
 * A painting enemy driven by an integer state machine in Update. It shakes (1), glides along one
 * of three paths (2), waits and charges (10), then runs the attack stored in iMoveToDo (3 to 6),
 * which returns it to waiting. NewPosition restarts the glide with a new path and attack, Kill
 * starts the fading death (-100), and state 100 fires at the painting in xSpewAtThis. Skull
 * directions come from randSpew, whose seed the deciding side picks and sends in instruction 0 or
 * 1 so a peer that reseeds from it draws the same spread; OnNetworkInstruction also moves the
 * client's counter ahead to make up for delay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class LivingPainting : DynamicEnvironment
    {
        /// <summary>
        /// Update copies this into iState when the wait in state 10 ends; the default 3 picks the
        /// widening fan.
        /// </summary>
        public int iMoveToDo = 3;

        public int iState;      //-100 - dying
                                //1 - shaking
                                //2 - moving to a new position
                                //3 to 6 - spew attacks
                                //10 - waiting to attack
                                //100 - spewing at another painting

        public int iCounter;

        /// <summary>
        /// Selects the glide in state 2: 0 drifts left, 1 further left, 2 right; other values leave
        /// the painting still.
        /// </summary>
        public int iPathIDOnWakeUp = 0;

        /// <summary>
        /// 0 - not flying
        /// 1 - flying up and down
        /// </summary>
        public int iFlyState = 0;
        /// <summary>
        /// used for flying up and down
        /// </summary>
        public int iFlyCounter = 0;

        public StaticRenderComponent rcShadow;


        /// <summary>
        /// Source of the jitter for every skull; recreated from a shared seed so server and client
        /// produce matching patterns.
        /// </summary>
        public System.Random randSpew;
        public SoundSystem.CueWrapper cueSpewLoop;
        public LivingPainting xSpewAtThis = null;





        /// <summary>
        /// Set-Up of a Painting instance.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/TwilightEffects/Painting/Shadow"), this.xTransform);
            // -17 is the resting vertical offset that the flight bob oscillates around.
            xRenderComponent.v2OffsetRenderPos.Y = -17;

            Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
        }



        public void NewPosition(int iMovement, int iAttackType)
        {
            // Stops any running attack loop before switching to the glide, since the attack states
            // only stop it when they finish.
            if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }

            iState = 2;
            iCounter = 0;
            this.iMoveToDo = iAttackType;

            iPathIDOnWakeUp = iMovement;

            if (xRenderComponent.iActiveAnimation >= 1 && xRenderComponent.iActiveAnimation <= 2)
            {
                xRenderComponent.SwitchAnimation(3);
            }
        }


        public void Kill()
        {
            Program.game.xSoundSystem.PlayCue("Painting_Death", this.xTransform);
            // Whatever state was running is abandoned; the -100 branch of Update takes over from
            // counter 0.
            iState = -100;
            iCounter = 0;

            xRenderComponent.SwitchAnimation(4);
            if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }
        }



        public override void Update()
        {
            iCounter++;

            if (iFlyState == 1)
            {
                iFlyCounter++;
                // The bob repeats every 120 updates with amplitude 3 around -17; e.g. iFlyCounter
                // 30 gives sin(pi/2) = 1 and an offset of -14.
                int iS = iFlyCounter % 120;
                float fValue = (float)System.Math.Sin(iS / 120f * 2 * MathHelper.Pi);

                xRenderComponent.v2OffsetRenderPos.Y = -17f + fValue * 3f;
            }

            // The mouth point follows the bob because it adds the current vertical render offset;
            // all skulls start here.
            Vector2 v2Mouth = this.xTransform.v2Pos + new Vector2(0, -22 + xRenderComponent.v2OffsetRenderPos.Y);

            //atk preparation
            if (iState == 1) //jaw
            {
                if (iCounter < 40)
                {
                    // Within each 8-update cycle the offset is set only at 0 (to 1) and 4 (to -1),
                    // jiggling the frame until update 40; updates 40 to 60 are a still pause
                    // before the glide.
                    int iS = iCounter % (4 * 2);
                    if (iS % 4 == 0)
                    {
                        xRenderComponent.v2OffsetRenderPos.X = iS == 4 ? -1 : 1;
                    }
                }
                else if (iCounter == 40)
                {
                    xRenderComponent.v2OffsetRenderPos.X = 0;
                }
                else if (iCounter == 60)
                {
                    iState = 2;
                    iCounter = 0;

                    iFlyState = 1;
                }
            }
            else if (iState == 2)
            {
                if (iPathIDOnWakeUp == 0)//middle / default
                {
                    // The vertical step starts near 1 and falls by 0.02 per update, turning
                    // negative after update 50; over 90 updates path 0 totals about -90 in X and
                    // +8.1 in Y, path 1 about -108 and +12.6, path 2 about +108 and -5.4.
                    float fMod = 1f - iCounter * 0.02f;
                    xTransform.v2Pos += new Vector2(-1f, fMod);
                }
                else if (iPathIDOnWakeUp == 1)//left
                {
                    float fMod = 1.05f - iCounter * 0.02f;
                    xTransform.v2Pos += new Vector2(-1.2f, fMod);
                }
                else if (iPathIDOnWakeUp == 2)//right
                {
                    float fMod = 0.85f - iCounter * 0.02f;
                    xTransform.v2Pos += new Vector2(1.2f, fMod);
                }
                if (iCounter == 90)
                {
                    // Only the non-client side ends the glide and picks the seed; a client stays
                    // in state 2, still gliding, until instruction 0 arrives.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        iState = 10;
                        // Starting at 60 shortens the first wait in state 10 and skips the
                        // server's reseed at counter 10, since this seed was just sent.
                        iCounter = 60;

                        int r = CAS.RandomInLogic.Next(10000);
                        randSpew = new System.Random(r);

                        float[] afSync = { 0, r };
                        SendNetworkInstruction(afSync);
                    }
                }
            }
            else if (iState == 3)//shiver
            {
                int iDelay = 1;
                int iMaxDuration = 120;
                if (iCounter >= iDelay)
                {
                    xRenderComponent.v2OffsetRenderPos.X = 0;

                    int _iCounter = iCounter - iDelay;

                    // Progress runs from 0 at counter 1 to 1 at counter 121, where the attack
                    // ends.
                    float fProgress = _iCounter / (float)iMaxDuration;
                    // The spread grows linearly from about 0.26 rad to about 1.52 rad around the
                    // straight (0, 1) direction.
                    float fSpreadRad = 0.2617993877991494f + 1.256637061435916f * fProgress;


                    // Skulls per update: 3 while progress is under 0.4, 4 under 0.8, then 5.
                    int iAmount = 3 + (int)(fProgress / 0.4f);

                    for (int i = 0; i < iAmount; i++)
                    {
                        Vector2 v2DirVec = new Vector2(0, 1);
                        // Each skull gets its own random angle within plus or minus half the
                        // spread of (0, 1).
                        v2DirVec = Utility.RotateDirectionVector(v2DirVec, -1f * (fSpreadRad / 2) + (float)randSpew.NextDouble() * fSpreadRad);

                        var skull = (_EnemySpells_MiniGhostSkull)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_TwilightMiniSkull, this, v2Mouth);
                        skull.v2FlyDir = v2DirVec;
                        skull.fFlyVelocity = 4.0f;
                        skull.recDontDestroyWhenInsideHere = new Microsoft.Xna.Framework.Rectangle(191, 81, 260, 74);
                        skull.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                        skull.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2DirVec;
                        skull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                        skull.xRenderComponent.fVirtualHeight = 35f;
                    }
                }
                // End of the attack: stop the loop cue, go back to waiting from counter 0 and
                // switch to animation 3.
                if (iCounter == iDelay + iMaxDuration)
                {
                    if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }

                    iState = 10;
                    iCounter = 0;
                    xRenderComponent.SwitchAnimation(3);
                }
            }
            else if (iState == 4 || iState == 5)//soup
            {
                int iDelay = 1;
                int iMaxDuration = 180;
                if (iCounter >= iDelay)
                {
                    int _iCounter = iCounter - iDelay;

                    float fProgress = _iCounter / (float)iMaxDuration;
                    float fSpreadRad = 0.2617993877991494f;

                    float fMinAngle = 0.2f;
                    // The base angle sweeps linearly from pi/2 at the start to 0.2 rad at the end
                    // of the 180 updates.
                    float fAngleByProgress = MathHelper.PiOver2 - ((MathHelper.PiOver2 - fMinAngle) * fProgress);

                    Vector2 v2DirVec = Utility.RadiansToVector2(fAngleByProgress);


                    int iCount = 3;

                    for (int i = 0; i < iCount; i++)
                    {
                        // v2DirVec is overwritten on each pass, so the jitters add up: each skull
                        // is turned from the previous skull's direction, not from the base angle.
                        v2DirVec = Utility.RotateDirectionVector(v2DirVec, -1f * (fSpreadRad / 2) + (float)randSpew.NextDouble() * fSpreadRad);

                        var skull = (_EnemySpells_MiniGhostSkull)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_TwilightMiniSkull, this, v2Mouth);
                        skull.v2FlyDir = v2DirVec;
                        skull.fFlyVelocity = 4.0f;
                        skull.recDontDestroyWhenInsideHere = new Microsoft.Xna.Framework.Rectangle(191, 81, 260, 74);
                        skull.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                        skull.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2DirVec;
                        skull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                        skull.xRenderComponent.fVirtualHeight = 35f;
                    }
                }
                if (iCounter == iDelay + iMaxDuration)
                {
                    if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }

                    iState = 10;
                    iCounter = 0;
                    xRenderComponent.SwitchAnimation(3);
                }
            }

            else if (iState == 6)//soup 2w
            {
                int iDelay = 1;
                int iMaxDuration = 140;
                if (iCounter >= iDelay)
                {
                    int _iCounter = iCounter - iDelay;

                    float fProgress = _iCounter / (float)iMaxDuration;
                    float fSpreadRad = 0.34906587f;
                    float fMinAngle = 0.2f;
                    // The first stream sweeps from pi minus 0.2 down to 0.2 rad over 140 updates.
                    float fAngleByProgress = MathHelper.Pi - fMinAngle - ((MathHelper.Pi - (fMinAngle * 2)) * fProgress);

                    Vector2 v2DirVec = Utility.RadiansToVector2(fAngleByProgress);

                    int iCount = 2;

                    for (int i = 0; i < iCount; i++)
                    {
                        v2DirVec = Utility.RotateDirectionVector(v2DirVec, -1f * (fSpreadRad / 2) + (float)randSpew.NextDouble() * fSpreadRad);

                        var skull = (_EnemySpells_MiniGhostSkull)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_TwilightMiniSkull, this, v2Mouth);
                        skull.v2FlyDir = v2DirVec;
                        skull.fFlyVelocity = 4.0f;
                        skull.recDontDestroyWhenInsideHere = new Microsoft.Xna.Framework.Rectangle(191, 81, 260, 74);
                        skull.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                        skull.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2DirVec;
                        skull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                        skull.xRenderComponent.fVirtualHeight = 35f;
                    }
                    float fStartAngle = 0f;
                    // The second stream mirrors the first, sweeping from 0.2 up to pi minus 0.2,
                    // so the two cross midway; e.g. at progress 0.5 both base angles are pi/2.
                    fAngleByProgress = fStartAngle + fMinAngle + (MathHelper.Pi - (fMinAngle * 2)) * (_iCounter / (float)iMaxDuration);

                    v2DirVec = Utility.RadiansToVector2(fAngleByProgress);

                    for (int i = 0; i < iCount; i++)
                    {
                        v2DirVec = Utility.RotateDirectionVector(v2DirVec, -1f * (fSpreadRad / 2) + (float)randSpew.NextDouble() * fSpreadRad);

                        var skull = (_EnemySpells_MiniGhostSkull)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_TwilightMiniSkull, this, v2Mouth);
                        skull.v2FlyDir = v2DirVec;
                        skull.fFlyVelocity = 4.0f;
                        skull.recDontDestroyWhenInsideHere = new Microsoft.Xna.Framework.Rectangle(191, 81, 260, 74);
                        skull.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                        skull.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2DirVec;
                        skull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                        skull.xRenderComponent.fVirtualHeight = 35f;
                    }
                }
                if (iCounter == iDelay + iMaxDuration)
                {
                    if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }

                    iState = 10;
                    iCounter = 0;
                    xRenderComponent.SwitchAnimation(3);
                }
            }


            else if (iState == 10)//inbetween
            {
                // Only the server reseeds here, and only when the counter passes 10, so after an
                // attack (counter 0) rather than after the glide (counter 60); instruction 1
                // carries the seed.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    if (iCounter == 10)
                    {
                        int r = CAS.RandomInLogic.Next(10000);
                        randSpew = new System.Random(r);

                        float[] afSync = { 1, r };
                        SendNetworkInstruction(afSync);
                    }
                }

                // The wait shrinks by 30 per difficulty step, with the reduction capped at 140;
                // e.g. difficulty 2 gives 180, difficulty 5 or more gives 100.
                int iWaitX = 240 - Microsoft.Xna.Framework.MathHelper.Min(CAS.DifficultySetting * 30, 140);
                // The shake and particle window runs from iWaitX - 90 up to iWaitX - 8; for iWaitX
                // 180 that is counters 90 to 171, with the offset flipping every 4 updates and a
                // particle on every even counter.
                if (iCounter >= iWaitX - (4 + 2) * 15 && iCounter < iWaitX - (4 * 2))
                {
                    xRenderComponent.v2OffsetRenderPos.X = (iCounter / 4) % 2 == 0 ? -1 : 1;

                    if (iCounter % 2 == 0)
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Mouth + new Vector2(0, 5) - (v2Dir * 30), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Painting/ShadowProjectile/Particle"), new Vector2(5f, 5f), 4, 10, 10, 10, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]), v2Dir * 2, 15, 4, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.AboveSorted));
                    }
                }
                // The charge animation and sound start 65 updates before the attack.
                if (iCounter == iWaitX - 65)
                {
                    xRenderComponent.SwitchAnimation(1);
                    Program.game.xSoundSystem.PlayCue("Painting_ChargeAndShoot", xTransform);
                }

                if (iCounter >= iWaitX)
                {
                    if (cueSpewLoop != null) { cueSpewLoop.Stop(); cueSpewLoop = null; }
                    cueSpewLoop = Program.game.xSoundSystem.PlayCue("Painting_AttackLoop", this.xTransform);

                    xRenderComponent.v2OffsetRenderPos.X = 0;
                    // The attack state starts at counter 0, so its delay of 1 means firing begins
                    // on the next update.
                    iState = iMoveToDo;
                    iCounter = 0;
                }
            }

            else if (iState == 100)
            {
                // Nothing fires until a target painting is set; a missing seed falls back to 0.
                if (xSpewAtThis == null) return;
                if (randSpew == null) randSpew = new System.Random(0);

                Vector2 v2Target = xSpewAtThis.xTransform.v2Pos + new Vector2(0, -22 + xSpewAtThis.xRenderComponent.v2OffsetRenderPos.Y);

                // Aims at the target's mouth point, computed the same way as this painting's own,
                // then jitters by about plus or minus 0.087 rad.
                Vector2 v2DirVec = Utility.Normalize(v2Target - v2Mouth);

                float fSpreadRad = 0.17453294f;

                int iAmount = 1;

                for (int i = 0; i < iAmount; i++)
                {
                    v2DirVec = Utility.RotateDirectionVector(v2DirVec, -1f * (fSpreadRad / 2) + (float)randSpew.NextDouble() * fSpreadRad);

                    // Unlike the other attacks, this fires one skull every update at speed 8 with
                    // a 160 by 120 no-destroy box centred on the painting, and Update itself never
                    // leaves state 100.
                    var skull = (_EnemySpells_MiniGhostSkull)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_TwilightMiniSkull, this, v2Mouth, false);
                    skull.v2FlyDir = v2DirVec;
                    skull.fFlyVelocity = 8f;
                    skull.recDontDestroyWhenInsideHere = new Microsoft.Xna.Framework.Rectangle((int)xTransform.v2Pos.X - 80, (int)xTransform.v2Pos.Y - 60, 160, 120);
                    skull.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                    skull.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2DirVec;
                    skull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                    skull.xRenderComponent.fVirtualHeight = 35f;
                }
            }
            else if (iState == -100)
            {
                int iDeathTimer = 80;

                // The colour darkens from white to black over the 80-update timer.
                xRenderComponent.cColor = Color.Lerp(Color.White, Color.Black, iCounter / (float)iDeathTimer);

                // The particle interval shortens as death goes on: every 4 updates for counters 0
                // to 29, every 3 for 30 to 59, every 2 for 60 to 89.
                if ((iCounter) % (4 - (iCounter / 30)) == 0)
                {
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Green, RenderMaster.SubRenderLayer.AboveSorted));
                    xEffect.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
                    // Shifted by (-16, -37) and then by 0 to 31 and 0 to 36, scattering particles
                    // over a 32 by 37 box.
                    xEffect.xRenderComponent.v2OffsetRenderPos -= new Vector2(16, 53 - 16);
                    xEffect.xRenderComponent.v2OffsetRenderPos += new Vector2(CAS.RandomInVisual.Next(32), CAS.RandomInVisual.Next(37));
                }

                if (iCounter == iDeathTimer)
                {
                    // At 80 the fading is handed to a watcher with a 10-update duration.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xRenderComponent, 10, this));
                }
            }
        }



        //INPUT/OUTPUT
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Instruction 0 mirrors the server ending the glide: enter waiting at 60 plus 85% of
            // the client delay so the client's timeline catches up, and use the sent seed.
            if (p_af[0] == 0)
            {
                iState = 10;
                iCounter = 60 + (int)(CAS.ClientDelayInFrames * 0.85f);
                randSpew = new System.Random((int)p_af[1]);
            }
            else if (p_af[0] == 1)
            {
                // Instruction 1 mirrors the server's reseed at counter 10, again moved ahead by
                // 85% of the client delay.
                randSpew = new System.Random((int)p_af[1]);
                iCounter = 10 + (int)(CAS.ClientDelayInFrames * 0.85f);
            }
        }
    }
}
