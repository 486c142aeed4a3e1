/*
 * Drives a mimic for survival challenge rooms: it lands on one side, then on each cycle winds up
 * and spits three volleys, with every flame aimed at a player picked at random. Update runs an
 * iState and iCounter machine: 0 is entering, 1 is landing, 2 is idle, and 10 and up is winding
 * up. Volleys fire only while the wind-up lasts. The host starts each wind-up and volley, and
 * instructions 0 and 1 carry them to clients through OnInstruction. SpitFire reseeds rand from the
 * sent seed, so every peer makes the same player picks.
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
    public class SurvivalChallenge_FireSpittingMiniMimicInRoguelikeBagman : Bagman
    {
        public bool bActive;

        public OpenGatesAtRoomClear xRoomBag;
        
        public int iCounter;
        public int iSpawnStuffInterval = 480;

        /// <summary>
        /// Seeded in the constructor and replaced by each SpitFire call with a new Random built
        /// from that volley's seed. The host draws the next seed from it.
        /// </summary>
        public System.Random rand;

        public SortedAnimated xMimic;
        public SortedAnimated xRedMimic;
        
        /// <summary>
        /// Landing spot; an X below 300 selects the left-facing animations.
        /// </summary>
        public Vector2 v2MimicPos;

        /// <summary>
        /// 0 is entering, 1 is landing, 2 is idle, and 10 to 112 is the wind-up; volleys fire only
        /// at 10 and above.
        /// </summary>
        public int iState;

        public SurvivalChallenge_FireSpittingMiniMimicInRoguelikeBagman(OpenGatesAtRoomClear xRoomBag, int iRandSeed)
        {
            this.xRoomBag = xRoomBag;
            
            rand = new System.Random(iRandSeed);

            bActive = true;



            var xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            // Shadows the field: the mimic spawns at (320, 190) and then travels to
            // this.v2MimicPos.
            Vector2 v2MimicPos = new Vector2(320, 190);

            // A negative room seed gives -1 here and takes the right-side branch.
            int iStartSide = xRoom.iRandSeed % 2;

            if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                iStartSide = 0;
            else if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                iStartSide = 1;


            // Any challenge encounter overrides the variance flags and puts the mimic on the
            // right, at (596, 328).
            if (xRoom.enChallengeEncounter != RogueLikeMode.Room.ChallengeRooms.None)
            {
                iStartSide = 1;
            }


            xMimic = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2MimicPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeMiniMimic, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (iStartSide == 0)
            {
                this.v2MimicPos = new Vector2(43, 328);
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(19);
            }
            else
            {
                this.v2MimicPos = new Vector2(596, 328);
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(17); 
            }
            

            // The enraged overlay starts invisible at the landing spot and is shown when a wind-up
            // ends.
            xRedMimic = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2MimicPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_EnragedOverlay, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


            xRedMimic.xRenderComponent.fAlpha = 0;
            xRedMimic.xRenderComponent.fVirtualHeight = 2;
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(1);
                iState = 10;
            }
            else if (byInstructionID == 1)
            {
                // Floats hold these whole numbers exactly (seeds below 40000 and ushort IDs), so
                // the casts restore the host's values.
                this.SpitFire((int)afParams[0], (ushort)afParams[1], (int)afParams[2]);
            } 
        }


        /// <summary>
        /// Fires iAmount flames with IDs from iSpellIDStart upward. Callers advance
        /// ISpellInstance.iIDPool by iAmount afterwards.
        /// </summary>
        public void SpitFire(int iAmount, ushort iSpellIDStart, int iRandSeed)
        {
            // Only the server forwards the volley; clients run this method from OnInstruction
            // without resending.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1, new float[] { iAmount, iSpellIDStart, iRandSeed });

            // Reseeding ties target choice and travel times to the sent seed.
            rand = new Random(iRandSeed);

            Vector2 v2Origin = xMimic.xTransform.v2Pos;
            for (int i = 0; i < iAmount; i++)
            {
                var v2Range = new Rectangle(110, 138, 419, 148);
                
                // The rectangle point is always replaced below but is still drawn, which keeps the
                // sequence of draws from rand the same on each peer.
                Vector2 v2Target = Utility.RandomizePositionInsideRectangle(v2Range, rand);


                {
                    // Players sorted by number are shuffled with rand, and the first one is taken,
                    // so every flame aims at a player. Each shot shuffles again, so with several
                    // players the same one can be picked more than once.
                    var xPlayer = Utility.RandomizeList(Program.game._Players_GetPlayersSortedByNumber(), rand)[0];


                    v2Target = xPlayer.xEntity.GetBelievedPosition(.4f); 
                }


                Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);
                // The launch point is 26 pixels above the mimic, shifted along the aim direction
                // by up to 8 pixels across and 4 down.
                Vector2 v2RealOrigin = v2Origin - new Vector2(0, 26) + v2Dir * new Vector2(8, 4);


                _EnemySpells_MimicFireSpit xFireSpell = Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++, SpellCodex.SpellTypes._EnemySpell_MimicSpitFire, xMimic, v2Origin, false) as _EnemySpells_MimicFireSpit;

                xFireSpell.v2Target = v2Target;
                xFireSpell.v2Origin = v2RealOrigin;

                xFireSpell.iBurnDamage = 50;
                // Difficulty 0 gives a travel time of 80 to 109 frames; difficulty 5 or more gives
                // 55 to 84.
                xFireSpell.iTravelTime = Math.Max(80 - CAS.DifficultySetting * 5, 55) + rand.Next(30);
                xFireSpell.iBurnDurationOverride = 300;
                xFireSpell.xAttackPhasePlayer.xStats.iBaseDamage = 50;
                xFireSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
                // Arc height uses the visual random source, outside the seeded sequence.
                xFireSpell.fMaxHeight = 50 + CAS.RandomInVisual.Next(30); ;

                xFireSpell.xRenderComponent.fVirtualHeight = 40;

                xFireSpell.CreateTargetIndicator();

                // Duplicate cues are enabled just for this call, so shots fired in the same frame
                // each play their sound.
                SoundSystem.AllowDuplicateCues = true;
                xFireSpell.PlaySound();
                SoundSystem.AllowDuplicateCues = false;


                // Update never asks for more than NumberOfPlayers shots, so with at least one
                // player every shot it fires shares its position with clients.
                if (i < CAS.NumberOfPlayers)
                {
                    xFireSpell.bSharePositionToClient = true;
                }
            }
        }

        public override void Update()
        {
            // Cutscenes pause the sequence, counter included.
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            iCounter++;


            if (iState == 0)
            {
                int iDownTime = 30;


                // The jump animation starts at frame 30, and movement starts at frame 44.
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


                    // Moves 13 pixels per frame and snaps onto the spot once within 13.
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

                // Shockwaves appear at -10, 0 and 10 pixels, and then the mimic goes idle.
                if (iCounter == 20)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(0, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(-10, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMimic.xTransform.v2Pos + new Vector2(10, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    

                    iState = 2;
                    // Idle starts at 300, so the first wind-up comes 60 frames later, at counter
                    // 360.
                    iCounter = 300;

                    xMimic.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }

                return;
            } 
            else if (iState >= 10)
            {
                // Counts up each frame. At 113, which is 103 frames after the start, the wind-up
                // ends and the overlay plays and fades.
                iState++;


                if (iState == 10 + 103)
                {
                    iState = 2;


                    xRedMimic.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRedMimic.xRenderComponent, 15, 1, 0), true);
                }
            }
 

            // The host winds up when counter % 480 is 360 and sends instruction 0 to clients.
            if (bActive && iState >= 2)
            {
                if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 120 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xMimic.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    SendNetworkInstruction(0);
                    iState = 10;
                }


                // The wind-up covers counter 360 to 462 of each cycle. Within it the host fires
                // one flame at 390, then one flame per player at 425 and again at 440. With 3
                // players that is 7 flames per cycle.
                if (iState >= 10)
                {
                    int iAmount = 1;
                    if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 90 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        SpitFire(iAmount, ISpellInstance.iIDPool, rand.Next(40000));
                        // Advances the shared ID pool past the IDs this volley just used.
                        ISpellInstance.iIDPool += (ushort)(iAmount);
                    }
                    iAmount = CAS.NumberOfPlayers;
                    if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 55 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        SpitFire(iAmount, ISpellInstance.iIDPool, rand.Next(40000));
                        ISpellInstance.iIDPool += (ushort)(iAmount);
                    }
                    if (iCounter % iSpawnStuffInterval == iSpawnStuffInterval - 40 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        SpitFire(iAmount, ISpellInstance.iIDPool, rand.Next(40000));
                        ISpellInstance.iIDPool += (ushort)(iAmount);
                    }
                }

                // Once the room bag opens, no new wind-ups or volleys start.
                if (xRoomBag.bOpened)
                {
                    this.bActive = false;
                }
            }
        }
    }
}
