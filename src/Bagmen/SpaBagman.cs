/*
 * Runs a one-time healing spot. The bagman stays idle in state 2 until AddHealThingy fades the
 * screen in from black, places an orb at the zone's centre, registers two tinted overlays and
 * switches to state -1. Update then fades the overlays in (state -1), pulses them and emits
 * particles (state 0), and fades them away after the heal (state 1). The first time the local
 * player stands in the zone the heal is taken. A player below full health is healed to maximum,
 * with a network client asking through instruction 0 instead of healing itself, while a player
 * already at full health gets two health potions dropped.
 */
using System;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;

namespace Bagmen
{
    public class SpaBagman : Bagman
    {
        /// <summary>
        /// The heal triggers when this area contains the local player's position.
        /// </summary>
        Rectangle recHealZone;
        public bool bHealHasBeenTaken;
        public SortedAnimated xHealThingy;
        public void AddHealThingy(Rectangle recHealZone)
        {
            RectangleRenderComponent xBlackOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xBlackOverlay);
            // A watcher fades out a full-screen black rectangle to reveal the room.
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBlackOverlay, 90, 1, 0), true);

            // State -1 makes Update start the overlay fade-in.
            iState = -1;
            this.recHealZone = recHealZone;
            xHealThingy = Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.PointToVector2(recHealZone.Center), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Blob));
            xHealThingy.xRenderComponent.fAlpha = 0.6f;

            rcPulseOverlay_Edges = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Spa/screenedge"), new TransformComponent(Vector2.Zero));
            rcPulseOverlay_Edges.v2Offset = Vector2.Zero;
            rcPulseOverlay_Edges.fAlpha = 0.0f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcPulseOverlay_Edges);

            // Both overlays begin invisible, and Update drives their alpha in every state after
            // this.
            rcPulseOverlay_Full = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(157, 240, 255));
            rcPulseOverlay_Full.fAlpha = 0.0f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcPulseOverlay_Full);
        }
        public StaticRenderComponent rcPulseOverlay_Edges;
        public RectangleRenderComponent rcPulseOverlay_Full;
        private int iState = 2;
        private int iCounter;
        public override void OnAdd()
        {
        }
        public override void Update()
        {
            if (iState == 2)
                return;
            int iPulseMaxCounter = 240;
            // The check runs in states -1, 0 and 1 alike, but bHealHasBeenTaken limits it to one
            // trigger. The player's position is turned into a point before the containment test.
            if (!bHealHasBeenTaken && recHealZone.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                bHealHasBeenTaken = true;
                iState = 1;
                iCounter = 0;
                // Records the visit as a string flag on the session data.
                Program.game.xGameSessionData.hsActiveStringFlags.Add("SpaVisited");
                CAS.SoundSystem.PlayInterfaceCue("HealFromSpa");
                xHealThingy.bToBeDestroyed = true;
                // A player below maximum is healed by the full max HP, cast to ushort.
                if (CAS.LocalPlayer.xEntity.xBaseStats.iHP < CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP)
                {
                    // Clients do not heal themselves. They send instruction 0 with their server
                    // player number, and OnInstruction uses it to heal that player.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        Program.game._Player_Heal(CAS.LocalPlayer, (ushort)CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP);
                    else
                        SendNetworkInstruction(0, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                }
                else
                {
                    // A player already at full health instead gets two health potions tossed from
                    // the zone centre, in random directions drawn from the logic random generator.
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Consumable_HealthPotion, Utility.PointToVector2(recHealZone.Center), 0, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Consumable_HealthPotion, Utility.PointToVector2(recHealZone.Center), 0, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                }
            }
            iCounter++;
            if (iState == -1)
            {
                int iApproachCounter = 60;
                // The fade-in lasts 60 frames. At frame 30 the percent is 0.5, giving alpha 0.1 on
                // the edge image and 0.05 on the full tint.
                float fPercent = (iCounter / (float)iApproachCounter);
                rcPulseOverlay_Edges.fAlpha = 0.2f * fPercent;
                rcPulseOverlay_Full.fAlpha = 0.1f * fPercent;
                if (iCounter == iApproachCounter)
                {
                    iState = 0;
                    iCounter = 0;
                }
            }
            else if (iState == 0)
            {
                // The pulse position repeats every 240 frames; for example, frame 300 maps to
                // 60/240 = 0.25 before Percent_GetPendulum, and the result raises each overlay
                // above its base alpha.
                float fPercent = Utility.Percent_GetPendulum(iCounter % iPulseMaxCounter / (float)iPulseMaxCounter);
                rcPulseOverlay_Edges.fAlpha = 0.2f + 0.2f * fPercent;
                rcPulseOverlay_Full.fAlpha = 0.1f + 0.1f * fPercent;

                if (iCounter % 4 == 0)
                {
                    // A particle appears every 4 frames inside an ellipse around the zone centre.
                    // It reaches up to 1.5 times half the zone width sideways and 0.65 of that
                    // vertically, so a 100-pixel-wide zone gives up to 75 by 48.75 pixels.
                    Vector2 v2RanPos = Utility.PointToVector2(recHealZone.Center) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * ((float)(CAS.RandomInVisual.NextDouble() * recHealZone.Width / 2) * 1.5f) * new Vector2(1, 0.65f);
                    _Effect_MovingAnimated part = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RanPos, SortedAnimated.SortedAnimatedEffects.Particle_ArbitraryPixel, new Vector2(0, -0.5f), 60, 8, 0.98f));
                    // Particle colour depends on whether the local player is at full health.
                    if (CAS.LocalPlayer.xEntity.xBaseStats.HPAsPercentage == 1.0f)
                        part.xRenderComponent.cColor = new Color(255, 16, 67);
                    else
                        part.xRenderComponent.cColor = new Color(135, 255, 123);
                    // Every second particle, on frames that are multiples of 8, is drawn at double
                    // scale.
                    if (iCounter % 8 == 0)
                        part.xRenderComponent.fScale = 2.0f;
                    part.xRenderComponent.fAlpha = 0.8f;
                }
            }
            else if (iState == 1)
            {
                int iFadeCounter = 30;
                // For 30 frames both alphas rise by 0.005 per frame, 0.15 in all. After that, each
                // frame moves them 1% of the way toward zero.
                if (iCounter < iFadeCounter)
                {
                    rcPulseOverlay_Edges.fAlpha += 0.005f;
                    rcPulseOverlay_Full.fAlpha += 0.005f;
                }
                else
                {
                    rcPulseOverlay_Edges.fAlpha = MathHelper.Lerp(rcPulseOverlay_Edges.fAlpha, 0.0f, 0.01f);
                    rcPulseOverlay_Full.fAlpha = MathHelper.Lerp(rcPulseOverlay_Full.fAlpha, 0.0f, 0.01f);
                }
            }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // afParams[0] carries the server player number that a client sends from Update. A
                // number with no matching player view leads to no heal.
                byte byPlayerNumberOnServer = (byte)afParams[0];
                PlayerView xParticularPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerNumberOnServer);
                if (xParticularPlayerView != null)
                {
                    Program.game._Player_Heal(xParticularPlayerView, (ushort)xParticularPlayerView.xEntity.xBaseStats.iMaxHP);
                }
            }
        }
    }
}
