/*
 * Runs one ice wind attack as a spell instance on a timeline kept in iCounter. For the first
 * iStartup updates it draws a pulsing warning band and sends gusts along v2Direction that speed up
 * as startup nears its end. After that it streams layered wind and snowflake effects every update,
 * places a 1000-long damage collider 30 updates later, and destroys itself at iStartup +
 * iDuration. Hits on players apply damage over time and a slow. The loop sound is static and
 * shared by all winds, so OnDestroy stops it only when no other live wind remains.
 */
using System;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_WinterElderIceWind : ISpellInstance
    {
        #region members
        /// <summary>
        /// Updates since start, offset at Init by the client delay; the startup, collider and end
        /// events key off exact values of it.
        /// </summary>
        public int iCounter;
        public Vector2 v2Direction;
        public Vector2 v2OriginPoint;
        /// <summary>
        /// Updates of warning before the wind blows; Init overwrites it.
        /// </summary>
        public int iStartup = 60;
        /// <summary>
        /// Updates the wind blows after startup; Init overwrites it.
        /// </summary>
        public int iDuration = 600;

        //sounds
        public static SoundSystem.CueWrapper WindLoopCue;
        /// <summary>
        /// Static, so one startup cue and one loop cue are shared by every wind; the startup cue
        /// restarts only once stopped, and the loop cue only while null.
        /// </summary>
        public static SoundSystem.CueWrapper WindStartupCue;

        /// <summary>
        /// Width of the wind band across v2Direction, centered on v2OriginPoint; it sets the band
        /// drawn, the spread of effects, the snowflake counts and the collider's width.
        /// </summary>
        public float fWidth;

        /// <summary>
        /// Must be set before the collider step at iStartup + 30 and the end at iStartup +
        /// iDuration, which use it without a null check.
        /// </summary>
        public AttackPhase xAttackPhase;

        /// <summary>
        /// Created and registered on the first Update, and unregistered once startup ends or on
        /// destroy.
        /// </summary>
        public DelegateRenderComponent delRender;

        /// <summary>
        /// Run once when the wind is destroyed.
        /// </summary>
        public Action delRunOnEnd;
        #endregion

        /// <summary>
        /// Expects at least seven floats: origin X and Y, direction X and Y, width, then startup
        /// and duration in updates, the last two truncated to int.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            v2OriginPoint = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            fWidth = p_afInitFloats[4];

            iStartup = (int)p_afInitFloats[5];
            iDuration = (int)p_afInitFloats[6];

            // Starting the count at the client delay rather than 0 makes each event come that many
            // updates sooner.
            iCounter = CAS.ClientDelayInFrames;
        }

        /// <summary>
        /// Marks this wind for destruction and tells clients to do the same through instruction 0.
        /// </summary>
        public void ForceDestroy()
        {
            bToBeDestroyed = true;
            SendClientInstruction(0);
        }

        /// <summary>
        /// Draws the warning band during startup: a 40-update cycle of red then white, with alpha
        /// rising and falling every 20 updates.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            float fTransparency = 0.2f;
            float fMaxValue = 0.09f;
            int iFullPeriod = 20;
            // Red while iCounter % 40 is 0 to 20, white for 21 to 39.
            Color xColor = iCounter % (iFullPeriod * 2) > iFullPeriod ? Color.White : Color.Red;

            int iHalfPeriod = iFullPeriod / 2;
            int iCounterMod = iCounter % iFullPeriod;

            // A triangle wave peaking at 0.09 at mod 10: mod 5 and mod 15 both give 0.045.
            if (iCounterMod < iHalfPeriod)
            {
                fTransparency = (iCounterMod / (float)iHalfPeriod) * fMaxValue;
            }
            else if (iCounterMod > iHalfPeriod)
            {
                fTransparency = fMaxValue - ((iCounterMod - iHalfPeriod) / (float)iHalfPeriod) * fMaxValue;
            }
            else
                fTransparency = fMaxValue;

            Rectangle rec;
            // Any Y component makes a vertical band fWidth wide and 360 tall; a purely horizontal
            // wind gets a 640-wide horizontal band, both anchored at the camera's top-left.
            if (v2Direction.Y != 0)
            {
                rec = new Rectangle((int)(v2OriginPoint.X - fWidth / 2.0f), (int)CAS.Camera.v2TopLeft.Y, (int)fWidth, 360);
            }
            else
            {
                rec = new Rectangle((int)CAS.Camera.v2TopLeft.X, (int)(v2OriginPoint.Y - fWidth / 2.0f), 640, (int)fWidth);
            }
            // Converts world coordinates to camera-relative ones, since the band is drawn as a GUI
            // component.
            rec.X = rec.X - (int)CAS.Camera.v2TopLeft.X;
            rec.Y = rec.Y - (int)CAS.Camera.v2TopLeft.Y;

            spriteBatch.Draw(RenderMaster.txNoTex, rec, xColor * fTransparency);
        }

        /// <summary>
        /// Instruction 0 from the server destroys this wind on the client.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Clients run the same timeline as the server.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            // Lazy registration keeps the warning drawn from the wind's first update.
            if (delRender == null)
            {
                delRender = new DelegateRenderComponent(Render);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
            }

            iCounter++;

            float fLongSpeedMod = 15;
            float fShortSpeedMod = fWidth / 2.0f;

            // Perpendicular to the direction; spawn points are spread along it across the band
            // width.
            Vector2 v2ShortDir = Utility.RotateDirectionVector(v2Direction, (float) Math.PI / 2f);
            if (iCounter < iStartup)
            {
                // In the last 45 startup updates, the startup cue plays unless a loop is already
                // on or a startup cue is still running.
                if (iCounter > iStartup - 45 && WindLoopCue == null)
                {
                    if (WindStartupCue == null || WindStartupCue.xCue.IsStopped)
                    {
                        WindStartupCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Winter_Winds_Start");
                    }
                }

                // Gusts come every 4th update, and every 3rd after half the startup.
                int iMod = 4;

                if (iCounter > iStartup / 2)
                    iMod = 3;

                if (iCounter % iMod == 0)
                {
                    // Gust speed grows with progress: with startup 60 at count 30, 15 × 0.5 × 1.15
                    // ≈ 8.6.
                    fLongSpeedMod *= iCounter / (float)iStartup;
                    fLongSpeedMod *= 1.15f;

                    // -w/2 + w × random spreads points evenly across the band; width 80 gives -40
                    // to 40 units.
                    Vector2 v2SpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + fWidth * ((float)CAS.RandomInVisual.NextDouble())));
                    // Story mode puts gusts on the Unregistered layer, other modes on AboveSorted.
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer4, v2Direction * fLongSpeedMod, 60, 10, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                    else
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer4, v2Direction * fLongSpeedMod, 60, 10, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));
                }
            }
            else
            {
                // The warning band goes away once the wind blows; this call repeats every later
                // update because delRender is kept.
                if (delRender != null)
                    delRender.Unregister();

                if (WindLoopCue == null)
                {
                    WindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Winter_Winds_Loop");
                }

                // Opening burst: rows 10 units behind the origin, at it, and 10 ahead, spread over
                // 100%, 105% and 110% of the width at the full speed of 15. Width 90 gives 10, 10
                // and 7 flakes.
                if (iCounter == iStartup) //spawn snowflakes
                {
                    for (int i = 0; i < fWidth / 9; ++i)
                    {
                        Vector2 v2SpawnPoint = -v2Direction * 10f + v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + fWidth * ((float)CAS.RandomInVisual.NextDouble())));

                        _Effect_MovingAnimated xSnowFlake = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                        xSnowFlake.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                        xSnowFlake.xRenderComponent.fVirtualHeight = 200;
                    }

                    for (int i = 0; i < fWidth / 9; ++i)
                    {
                        Vector2 v2SpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod * 1.05f) + fWidth * 1.05f * ((float)CAS.RandomInVisual.NextDouble())));

                        _Effect_MovingAnimated xSnowFlake = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                        xSnowFlake.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                        xSnowFlake.xRenderComponent.fVirtualHeight = 200;
                    }

                    for (int i = 0; i < fWidth / 14; ++i)
                    {
                        Vector2 v2SpawnPoint = v2Direction * 10f + v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod * 1.1f) + fWidth * 1.1f * ((float)CAS.RandomInVisual.NextDouble())));

                        _Effect_MovingAnimated xSnowFlake = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                        xSnowFlake.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                        xSnowFlake.xRenderComponent.fVirtualHeight = 200;
                    }
                }
                // Every blowing update adds layers 1 and 3, layer 2 on even counts, a layer 4
                // streak near an edge and a snowflake; the layers differ in virtual height (-50,
                // 0, 60, 120) and share alpha 0.7 and scale 1.5.
                Vector2 v2NewSpawnPoint;

                v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + fWidth * ((float)CAS.RandomInVisual.NextDouble())));
                _Effect_MovingAnimated xAnim1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NewSpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer1, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                xAnim1.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                xAnim1.xRenderComponent.fAlpha = 0.7f;
                xAnim1.xRenderComponent.fScale = 1.5f;
                xAnim1.xRenderComponent.fVirtualHeight = -50f;

                if (iCounter % 2 == 0)
                {
                    v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + fWidth * ((float)CAS.RandomInVisual.NextDouble())));
                    _Effect_MovingAnimated xAnim2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NewSpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer2, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                    xAnim2.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                    xAnim2.xRenderComponent.fAlpha = 0.7f;
                    xAnim2.xRenderComponent.fScale = 1.5f;
                    xAnim2.xRenderComponent.fVirtualHeight = 0f;
                }
                v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + fWidth * ((float)CAS.RandomInVisual.NextDouble())));
                _Effect_MovingAnimated xAnim3 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NewSpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer3, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                xAnim3.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                xAnim3.xRenderComponent.fAlpha = 0.7f;
                xAnim3.xRenderComponent.fScale = 1.5f;
                xAnim3.xRenderComponent.fVirtualHeight = 60f;

                // Layer 4 streaks alternate edges, within 10 units inside one edge on even counts
                // and the opposite edge on odd ones.
                if (iCounter % 2 == 0)
                    v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod) + 10f * ((float)CAS.RandomInVisual.NextDouble())));
                else
                    v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((fShortSpeedMod) - 10f * ((float)CAS.RandomInVisual.NextDouble())));
                _Effect_MovingAnimated xAnim5 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NewSpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer4, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                xAnim5.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                xAnim5.xRenderComponent.fAlpha = 0.7f;
                xAnim5.xRenderComponent.fScale = 1.5f;
                xAnim5.xRenderComponent.fVirtualHeight = 120f;

                v2NewSpawnPoint = v2OriginPoint + (v2ShortDir * ((-fShortSpeedMod * 1.1f) + fWidth * 1.1f * ((float)CAS.RandomInVisual.NextDouble())));
                _Effect_MovingAnimated xSnowFlakeNew = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NewSpawnPoint, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2Direction * fLongSpeedMod, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
                xSnowFlakeNew.fRotationMod = -0.01f + (0.02f) * (float)CAS.RandomInVisual.NextDouble();
                xSnowFlakeNew.xRenderComponent.fVirtualHeight = 200;

                // The collider is 1000 long and fWidth wide, centered 500 units ahead so it starts
                // at the origin and runs along the direction.
                if (iCounter == iStartup + 30) //create the collider once the wind's passed end
                {
                    int iColliderLength = 1000;

                    Vector2 v2ColliderCenter = v2OriginPoint + (v2Direction * (iColliderLength / 2.0f));

                    // Angle of the unit vector from the collider center back to the origin, via
                    // Vector2ToRadiansReverse.
                    float fForce = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2OriginPoint - v2ColliderCenter));
                    BoxCollider xDamageCollider = new BoxCollider(iColliderLength, (int)fWidth, fForce, v2ColliderCenter,
                            new TransformComponent(Vector2.Zero), 10000f, this);

                    xDamageCollider.xAttackPhase = xAttackPhase;
                    xAttackPhase.lxCurrentColliders.Add(xDamageCollider);
                    xAttackPhase.RegisterCurrent();
                }

                // Emptying the hit list every 10 updates lets entities already in it be hit again
                // while they stay in the wind.
                if (xAttackPhase != null)
                {
                    if (iCounter % 10 == 0)
                        xAttackPhase.lxHitEntities.Clear();
                }

                // Exact match: the wind ends when the counter reaches iStartup + iDuration.
                if (iCounter == iStartup + iDuration)
                {
                    xAttackPhase.UnregisterCurrent();
                    bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Only clients push the transform, by 1 per update.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Hits without stats or on non-players do nothing.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats == null)
                return;

            if (xBaseStats.xOwner is PlayerEntity)
            {
                PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;

                float fTimer = 60f;
                float fSlowDown = 0.7f;

                // Both effects last 60 updates; the Slow status is added even when the player has
                // slow immunity.
                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.DoT, (int)fTimer);
                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Slow, (int)fTimer);

                if (!xBaseStats.bSlowImmunity)
                {
                    float fFinalSlowDown = fSlowDown;

                    // The RedSlime card shrinks the slowdown: final = 1 - (1 - 0.7) × (1 -
                    // pct/100), so 50% resistance would give 1 - 0.3 × 0.5 = 0.85.
                    if (xPlayer.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.RedSlime))
                        fFinalSlowDown = 1.0f - (1.0f - fFinalSlowDown) * (1.0f - ((float)(SpellVariable.Get(SpellVariable.Handle.Card_RedSlime_SlowResistanceInPCT)) / 100.0f));

                    xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat((int)fTimer, fFinalSlowDown), false);
                }
            }
        }

        /// <summary>
        /// Tears down the collider phase, the warning band and the end callback before deciding on
        /// the shared sound.
        /// </summary>
        public override void OnDestroy()
        {
            if (xAttackPhase != null)
                xAttackPhase.UnregisterCurrent();
            bool bOtherWind = false;

            if (delRender != null)
                delRender.Unregister();

            // Nulled after running so the callback cannot run twice.
            if (delRunOnEnd != null)
            {
                delRunOnEnd();
                delRunOnEnd = null;
            }

            // Any other wind not yet marked for destruction keeps the shared loop cue playing.
            foreach (ISpellInstance xInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInst.bToBeDestroyed == false && xInst is _EnemySpells_WinterElderIceWind)
                {
                    bOtherWind = true;
                    break;
                }
            }

            if (!bOtherWind)
            {
                if (WindLoopCue != null)
                {
                    WindLoopCue.Stop();
                    WindLoopCue = null;
                }
            }
            base.OnDestroy();
            bToBeDestroyed = true;
        }
    }
}
