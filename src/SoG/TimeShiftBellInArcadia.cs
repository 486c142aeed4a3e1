/*
 * Rings a bell when it is struck by a basic melee attack or a null attack phase. It plays its ring
 * animation, raises ChronoSphere_BellsInArcadia and plays the season-change sound, then blocks
 * further rings for 120 updates. With bGatherFriends set, Update keeps bAllGathered true only
 * while at least one living, unlocked player is inside a box around the bell and every player is
 * alive, initialized to the server and inside. Hits are ignored in gather mode until that holds.
 * Clients hear the sound through a network instruction.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using CAS = Reflexive.Tools.CoreAccessSystem;

namespace SoG
{
    public class TimeShiftBellInArcadia : DynamicEnvironment
    {
        public string sSoundOnHit = "";
        public Vector2 v2EffectOffset = new Vector2(0, -8 );

        public bool bGatherFriends = false;
        public bool bAllGathered = false;
        public int iCooldown = 0;

        public BoxCollider colHitbox;

        private Bagmen.ArcadiaBagman xArcadiaBag;

        public override void Setup()
        {
            base.Setup();
            // The box is 600 wide and 360 tall, centred on the bell's X and spanning from 185
            // above its Y to 175 below. Int32.MaxValue sets every layer bit.
            colHitbox = new BoxCollider(new Rectangle((int)xTransform.v2Pos.X - 300, (int)xTransform.v2Pos.Y - 5 - 180, 600, 360));
            colHitbox.ibitLayers = Int32.MaxValue;

            xArcadiaBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
        }

        public override void Update()
        {
            if (iCooldown > 0)
                iCooldown--;

            if (bGatherFriends)
            {
                Game1 xGame = Program.game;
                
                bool bFriendInside = false;

                // First requires at least one living player who is not in a locked state inside
                // the box; otherwise bAllGathered is cleared.
                foreach (PlayerView xPlayerView in xGame.dixPlayers.Values)
                    if (!(xPlayerView.xViewStats.bIsDead || xPlayerView.xEntity.bInLockedState))
                        if (Program.GetTheGame().xCollisionMaster.TryCollision(colHitbox, xPlayerView.xEntity.xCollisionComponent.xMovementCollider))
                            bFriendInside = true;

                if (bFriendInside)
                {
                    bool bAllPlayersInside = true;

                    // Then every player must be alive, initialized to the server and inside;
                    // locked players count here as long as they are inside.
                    foreach (PlayerView xPlayerView in xGame.dixPlayers.Values)
                        if ((xPlayerView.xViewStats.bIsDead || !xPlayerView.bInitializedToServer )
                            || !Program.GetTheGame().xCollisionMaster.TryCollision(colHitbox, xPlayerView.xEntity.xCollisionComponent.xMovementCollider))
                            bAllPlayersInside = false;

                    if (bAllPlayersInside)
                        bAllGathered = true;
                    else
                        bAllGathered = false;
                }
                else
                    bAllGathered = false;
            }
        }

        public void HitEffect()
        {
            Program.game.xSoundSystem.PlayCue("SeasonChange", xTransform.v2Pos);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // The null check comes first, so a null phase rings the bell without its stats being
            // read.
            if (xAtPhase == null ||
                xAtPhase.xStats.sAttackHandle == "2HBasic" ||
                xAtPhase.xStats.sAttackHandle == "1HBasic")
            {
                if (!bGatherFriends || bAllGathered)
                {
                    if (iCooldown <= 0)
                    {
                        // While another animation is active, a hit skips the ring and only plays
                        // sSoundOnHit.
                        if (xRenderComponent.iActiveAnimation == 0)
                        {
                            // Playback speed is randomised between 0.75 and 1.25.
                            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);
                            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.ChronoSphere_BellsInArcadia);

                            float[] af = new float[1];
                            // The new array's single value is 0, which OnNetworkInstruction
                            // answers with HitEffect only.
                            SendNetworkInstruction(af);

                            HitEffect();

                            iCooldown = 120;
                        }

                        if (sSoundOnHit != "")
                            Program.GetTheGame().xSoundSystem.PlayCue(sSoundOnHit, xTransform.v2Pos);
                    }
                }
            }
        }


        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
                HitEffect();
            
        }
    }
}
