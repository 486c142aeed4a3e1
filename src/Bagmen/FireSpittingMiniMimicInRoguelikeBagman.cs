/*
 * Drives a small mimic in a roguelike room: it travels to one side of the room and lands, then
 * repeatedly winds up and spits volleys of arcing fire at players or at random floor points, until
 * xRoomBag.bOpened is true. Update runs a state machine on iState and iCounter: 0 is entering, 1
 * is landing, 2 is idle, and 10 and up is winding up. In each iSpawnStuffInterval cycle the host
 * triggers a wind-up and then a volley. The host sends instruction 0, and SpitFire sends
 * instruction 1 with its amount, first spell ID and seed. OnInstruction replays both on clients,
 * so every peer builds the same targets and IDs.
 */
#region

using System;
using Bagmen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using SoG.Lighting;
using Microsoft.Xna.Framework.Net; 
using Microsoft.Xna.Framework.GamerServices;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using String = System.String;
#endregion


namespace Bagmen
{
    public class FireSpittingMiniMimicInRoguelikeBagman : Bagman
    {
        public bool bActive;

        public OpenGatesAtRoomClear xRoomBag;
        
        /// <summary>
        /// Frames since the last phase change. Update counts it up unless a cutscene runs, and the
        /// attack cycle keys off iCounter % iSpawnStuffInterval.
        /// </summary>
        public int iCounter;
        public int iSpawnStuffInterval = 480;

        /// <summary>
        /// Seeded in the constructor, then replaced by each SpitFire call with a new Random built
        /// from that volley's seed. The host's next seed is therefore drawn from the previous
        /// volley's sequence.
        /// </summary>
        public System.Random rand;

        public SortedAnimated xMimic;
        public SortedAnimated xRedMimic;
        
        /// <summary>
        /// Landing spot the mimic moves to in state 0. Its X also picks the facing animations, with
        /// X below 300 counting as the left side.
        /// </summary>
        public Vector2 v2MimicPos;

        /// <summary>
        /// 0 is entering, 1 is landing, 2 is idle, and 10 to 112 is the wind-up. The wind-up value
        /// counts up each frame and drops back to 2 at 113.
        /// </summary>
        public int iState;

        public FireSpittingMiniMimicInRoguelikeBagman(OpenGatesAtRoomClear xRoomBag, int iRandSeed)
        {
            this.xRoomBag = xRoomBag;
            
            rand = new System.Random(iRandSeed);

            bActive = true;



            var xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            // This local shadows the field. The mimic effect spawns at (320, 190) and then travels
            // to the side position stored in this.v2MimicPos.
            Vector2 v2MimicPos = new Vector2(320, 190);

            // A negative room seed gives -1 here, which takes the right-side branch below. The
            // variance flags override the seed, and RoomVarianceB is checked first.
            int iStartSide = xRoom.iRandSeed % 2;

            if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                iStartSide = 0;
            else if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                iStartSide = 1;


            xMimic = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2MimicPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeMiniMimic, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (iStartSide == 0)
            {
                this.v2MimicPos = new Vector2(43, 332);
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(19);
            }
            else
            {
                this.v2MimicPos = new Vector2(596, 332);
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(17); 
            }
            

            // The enraged overlay is placed at the landing spot but starts invisible with alpha 0.
            // The end of the wind-up plays it and fades it.
            xRedMimic = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2MimicPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_EnragedOverlay, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


            xRedMimic.xRenderComponent.fAlpha = 0;
            xRedMimic.xRenderComponent.fVirtualHeight = 2;
        }

        /// <summary>
        /// Clients replay the host's instructions here. Instruction 0 starts the wind-up the same
        /// way Update does, and instruction 1 fires a volley from the floats packed by SpitFire.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(1);
                iState = 10;
            }
            else if (byInstructionID == 1)
            {
                // The values travel as floats. Seeds below 40000 and ushort IDs are whole numbers
                // small enough for a float to hold exactly, so these casts restore them.
                this.SpitFire((int)afParams[0], (ushort)afParams[1], (int)afParams[2]);
            } 
        }


        /// <summary>
        /// Fires iAmount arcing flames from the mimic, using spell IDs iSpellIDStart, iSpellIDStart
        /// + 1 and so on. The caller advances ISpellInstance.iIDPool past them.
        /// </summary>
        public void SpitFire(int iAmount, ushort iSpellIDStart, int iRandSeed)
        {
            // Only the server forwards the volley. Clients reach this method through OnInstruction
            // and do not resend.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1, new float[] { iAmount, iSpellIDStart, iRandSeed });

            // Reseeding makes random targets and travel times match on every peer that runs the
            // same call.
            rand = new Random(iRandSeed);

            Vector2 v2Origin = xMimic.xTransform.v2Pos;
            for (int i = 0; i < iAmount; i++)
            {
                var v2Range = new Rectangle(110, 138, 419, 148);
                
                // The rectangle covers x from 110 to 529 and y from 138 to 286. The point is drawn
                // even when a player target replaces it, so each shot uses the same number of
                // draws from rand.
                Vector2 v2Target = Utility.RandomizePositionInsideRectangle(v2Range, rand);


                // Shot i aims at player number i when that player exists. With four shots and two
                // players, shots 0 and 1 track the players and shots 2 and 3 land on random
                // points.
                if (i < 4)
                {
                    var xPlayer = Program.game._Player_GetPlayerViewByNumber((byte)i, false);

                    if (xPlayer != null)
                        v2Target = xPlayer.xEntity.GetBelievedPosition(.4f); 
                }


                Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);
                // The launch point is 26 pixels above the mimic, nudged along the aim direction by
                // up to 8 pixels horizontally and 4 vertically.
                Vector2 v2RealOrigin = v2Origin - new Vector2(0, 26) + v2Dir * new Vector2(8, 4);


                // The spell is registered at the mimic's position, and the launch point is set on
                // it afterwards.
                _EnemySpells_MimicFireSpit xFireSpell = Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++, SpellCodex.SpellTypes._EnemySpell_MimicSpitFire, xMimic, v2Origin, false) as _EnemySpells_MimicFireSpit;

                xFireSpell.v2Target = v2Target;
                xFireSpell.v2Origin = v2RealOrigin;

                xFireSpell.iBurnDamage = 50;
                // Base travel time falls by 5 per difficulty step down to a floor of 55, plus 0 to
                // 29 random frames. Difficulty 2 gives 70 to 99 frames; difficulty 6 or higher
                // gives 55 to 84.
                xFireSpell.iTravelTime = Math.Max(80 - CAS.DifficultySetting * 5, 55) + rand.Next(30);
                xFireSpell.iBurnDurationOverride = 300;
                xFireSpell.xAttackPhasePlayer.xStats.iBaseDamage = 50;
                xFireSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
                // Arc height comes from CAS.RandomInVisual, not from the reseeded rand, so it is
                // outside the shared sequence.
                xFireSpell.fMaxHeight = 50 + CAS.RandomInVisual.Next(30); ;

                xFireSpell.xRenderComponent.fVirtualHeight = 40;

                xFireSpell.CreateTargetIndicator();

                // Duplicate cues are allowed only around this call, so every shot in the volley
                // plays its sound.
                SoundSystem.AllowDuplicateCues = true;
                xFireSpell.PlaySound();
                SoundSystem.AllowDuplicateCues = false;


                // Only the first NumberOfPlayers shots share their position with clients.
                if (i < CAS.NumberOfPlayers)
                {
                    xFireSpell.bSharePositionToClient = true;
                }
            }
        }

        public override void Update()
        {
            // Cutscenes freeze the whole sequence, counter included.
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            iCounter++;


            if (iState == 0)
            {
                int iDownTime = 30;


                // Frame 30 switches to the jump animation for the side; movement starts 14 frames
                // later.
                if (iCounter == iDownTime)
                {
                    if (v2MimicPos.X < 300)
                        xMimic.xRenderComponent.AsAnimated().SwitchAnimation(23);
                    else
                        xMimic.xRenderComponent.AsAnimated().SwitchAnimation(21);
                }

                if (iCounter >= iDownTime + 14)
                {
                    float fSpeed = 13;


                    // Moves 13 pixels per frame toward the landing spot and snaps onto it once
                    // within 13, so it never overshoots.
                    if (Vector2.Distance(xMimic.xTransform.v2Pos, v2MimicPos) > fSpeed)
                    {
                        xMimic.xTransform.v2Pos += Utility.Normalize(v2MimicPos - xMimic.xTransform.v2Pos) * fSpeed;
                    }
                    else
                    {
                        xMimic.xTransform.v2Pos = v2MimicPos;
                        iState = 1;
                        iCounter = 0;
                    }
                }

                return;
            }
            else if (iState == 1)
            {
                if (iCounter == 4)
                {
                    if (v2MimicPos.X < 300)
                        xMimic.xRenderComponent.AsAnimated().SwitchAnimation(31);
                    else
                        xMimic.xRenderComponent.AsAnimated().SwitchAnimation(29);
                }

                // On frame 20 of landing, three shockwave effects appear 10 pixels apart, and then
                // the mimic goes idle.
                if (iCounter == 20)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(0, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(-10, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(10, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    

                    iState = 2;
                    // Idle starts at 300, so the first wind-up (counter % 480 == 360) comes 60
                    // frames later and the first volley 90 frames later.
                    iCounter = 300;

                    xMimic.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }

                return;
            } 
            else if (iState >= 10)
            {
                // The wind-up counts iState up once per frame. After 103 frames it returns to idle
                // and plays the enraged overlay, which a watcher fades out.
                iState++;


                if (iState == 10 + 103)
                {
                    iState = 2;


                    xRedMimic.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRedMimic.xRenderComponent, 15, 1, 0), true);
                }
            }
 

            // States 2 and up fall through to here; the entering and landing states returned
            // above.
            if (bActive)
            {
                // With the default interval of 480, the host winds up at counter 360, 840, 1320
                // and so on, and tells clients with instruction 0.
                if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 120 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xMimic.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    SendNetworkInstruction(0);
                    iState = 10;
                }



                // The volley comes 30 frames after the wind-up. Its seed comes from rand and its
                // first ID from the shared pool.
                if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 90 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iAmount = 4;


                    SpitFire(iAmount, ISpellInstance.iIDPool, rand.Next(40000));


                    // Advances the shared pool past the four IDs SpitFire just used.
                    ISpellInstance.iIDPool += (ushort)(iAmount);



                }

                // Once the room bag opens, no further wind-ups or volleys start, but the state
                // machine keeps running.
                if (xRoomBag.bOpened)
                {
                    this.bActive = false;
                }
            }
        }
    }
}
