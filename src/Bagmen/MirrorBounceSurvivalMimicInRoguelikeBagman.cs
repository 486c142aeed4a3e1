/*
 * Scripts a fixed rain of fire in a roguelike survival room. The constructor lists 66 hand-placed
 * landing points, and Update drops one flame on the next point every 5 frames from frame 20 until
 * the list is used up. SpitFire builds each flame as a mimic fire-spit spell that starts just
 * above its own target, with lighter damage and a longer burn inside one rectangle. Update sends
 * no network instruction for these flames. Spell IDs come from this object's own counter starting
 * at 100, and the constructor sets the shared ISpellInstance.iIDPool to 1000.
 */
#region

using System;
using System.Collections.Generic;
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
    public class MirrorBounceSurvivalMimicInRoguelikeBagman : Bagman
    {
        public bool bActive;

        public OpenGatesAtRoomClear xRoomBag;
        
        /// <summary>
        /// Frames since construction. There is no cutscene check here, so it counts from the first
        /// Update.
        /// </summary>
        public int iCounter;

        public SortedAnimated xMimic;
        public SortedAnimated xRedMimic;
        
        public Vector2 v2MimicPos;

        public int iState;

        /// <summary>
        /// Local ID counter for this room's flames; the 66 points use IDs 100 to 165.
        /// </summary>
        public ushort iSpellIDStart = 100;

        public MirrorBounceSurvivalMimicInRoguelikeBagman(OpenGatesAtRoomClear xRoomBag, int iRandSeed)
        {
            // The shared pool that the volley mimics draw their spell IDs from is set to 1000,
            // above this room's own IDs 100 to 165.
            ISpellInstance.iIDPool = 1000;

            this.xRoomBag = xRoomBag;

            bActive = true;



            var xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            // MANUAL GENERATION
            AddToList(new Vector2(200 , 700 ));
            // Points fire in list order. The rows hold 2, 4, 6, 8, 10, 12, 10, 8, 5 and 1 points.
            AddToList(new Vector2(429 , 700 ));

            AddToList(new Vector2(195 , 684 ));
            AddToList(new Vector2(216 , 695 ));
            AddToList(new Vector2(429 , 685 ));
            AddToList(new Vector2(410 , 698 ));

            AddToList(new Vector2(200 , 662 ));
            AddToList(new Vector2(219 , 680 ));
            AddToList(new Vector2(238 , 697 ));
            AddToList(new Vector2(432 , 666 ));
            AddToList(new Vector2(413 , 680 ));
            AddToList(new Vector2(388 , 694 ));

            AddToList(new Vector2(200 , 644 ));
            AddToList(new Vector2(218 , 656 ));
            AddToList(new Vector2(239 , 676 ));
            AddToList(new Vector2(262 , 691 ));
            AddToList(new Vector2(435 , 641 ));
            AddToList(new Vector2(411 , 662 ));
            AddToList(new Vector2(388 , 677 ));
            AddToList(new Vector2(364 , 698 ));


            AddToList(new Vector2(198 , 622 ));
            AddToList(new Vector2(221 , 640 ));
            AddToList(new Vector2(240 , 656 ));
            AddToList(new Vector2(258 , 675 ));
            AddToList(new Vector2(286 , 698 ));
            AddToList(new Vector2(437 , 618 ));
            AddToList(new Vector2(413 , 636 ));
            AddToList(new Vector2(389 , 653 ));
            AddToList(new Vector2(362 , 671 ));
            AddToList(new Vector2(338 , 694 ));


            AddToList(new Vector2(198 , 602 ));
            AddToList(new Vector2(214 , 616 ));
            AddToList(new Vector2(237 , 634 ));
            AddToList(new Vector2(258 , 655 ));
            AddToList(new Vector2(280 , 673 ));
            AddToList(new Vector2(301 , 678 ));
            AddToList(new Vector2(432 , 590 ));
            AddToList(new Vector2(410 , 609 ));
            AddToList(new Vector2(383 , 626 ));
            AddToList(new Vector2(359 , 650 ));
            AddToList(new Vector2(339 , 670 ));
            AddToList(new Vector2(320 , 686 ));

            AddToList(new Vector2(207 , 588 ));
            AddToList(new Vector2(221 , 598 ));
            AddToList(new Vector2(235 , 615 ));
            AddToList(new Vector2(261 , 629 ));
            AddToList(new Vector2(281 , 645 ));
            AddToList(new Vector2(312 , 636 ));
            AddToList(new Vector2(335 , 630 ));
            AddToList(new Vector2(356 , 624 ));
            AddToList(new Vector2(374 , 603 ));
            AddToList(new Vector2(394 , 591 ));
            
            // This row repeats (312, 636), (335, 630) and (394, 591) from the row above, and each
            // copy fires its own flame.
            AddToList(new Vector2(239 , 587 ));
            AddToList(new Vector2(260 , 606 ));
            AddToList(new Vector2(291 , 621 ));
            AddToList(new Vector2(312 , 636 ));
            AddToList(new Vector2(335 , 630 ));
            AddToList(new Vector2(355 , 623 ));
            AddToList(new Vector2(372 , 603 ));
            AddToList(new Vector2(394 , 591 ));
            
            // These last six points all fall inside the long-burn rectangle checked in SpitFire.
            AddToList(new Vector2(278 , 587 ));         
            AddToList(new Vector2(290, 599 ));
            AddToList(new Vector2(316, 612 ));
            AddToList(new Vector2(341, 600 ));
            AddToList(new Vector2(357, 587 ));

            AddToList(new Vector2(312 , 588 ));
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xMimic.xRenderComponent.AsAnimated().SwitchAnimation(1);
                iState = 10;
            } 
        }


        public void AddToList(Vector2 v2Target)
        {
            // lv2FirePoints is created by its field initializer, which runs before the constructor
            // body, so the constructor's calls find it ready.
            lv2FirePoints.Add(v2Target);
        }

        public void SpitFire(Vector2 v2Target, bool bSound)
        {
            // Origin equals target, so the flame's launch point sits about 26 pixels above the
            // point where it lands, and the spell is registered at the target itself.
            Vector2 v2Origin = v2Target;
            
            Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);
            Vector2 v2RealOrigin = v2Origin - new Vector2(0, 26) + v2Dir * new Vector2(8, 4);
            
            _EnemySpells_MimicFireSpit xFireSpell = Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++, SpellCodex.SpellTypes._EnemySpell_MimicSpitFire, xMimic, v2Origin, false) as _EnemySpells_MimicFireSpit;

            xFireSpell.v2Target = v2Target;
            xFireSpell.v2Origin = v2RealOrigin;

            xFireSpell.iBurnDamage = 8;
            xFireSpell.iTravelTime = 60;
            xFireSpell.iBurnDurationOverride = 200;

            // Rectangle.Contains takes x from 273 to 358 and y from 564 to 622. So (357, 587)
            // burns for 650 frames, while (312, 636) burns for 200.
            if (new Rectangle(273, 564, 86, 59).Contains(Utility.Vector2ToPoint(v2Target)))
            {
                xFireSpell.iBurnDurationOverride = 650;
            }
            xFireSpell.xAttackPhasePlayer.xStats.iBaseDamage = 20;
            xFireSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
            // Arc height is 10 to 24, drawn from the visual random source.
            xFireSpell.fMaxHeight = 10 + CAS.RandomInVisual.Next(15); ;

            xFireSpell.xRenderComponent.fVirtualHeight = 40;
            xFireSpell.bCreateLessFlames = true;

            xFireSpell.CreateTargetIndicator();

            // Update passes true only for every 16th point, so the 66 flames play 5 sounds, at
            // points 0, 16, 32, 48 and 64.
            if (bSound)
            {
                SoundSystem.AllowDuplicateCues = true;
                xFireSpell.PlaySound();
                SoundSystem.AllowDuplicateCues = false;
            }
        }

        /// <summary>
        /// Index of the next point in lv2FirePoints to fire.
        /// </summary>
        public int iSpawned;

        public List<Vector2> lv2FirePoints = new List<Vector2>();

        public override void Update()
        {
            iCounter++;


            int iDelay = 20;


            if (iCounter == iDelay + 103)
            {
                iState = 2;
            }

            // Fires on frames 20, 25, 30 and so on. The 66th point fires at frame 345, and the
            // index check stops further shots.
            if (iCounter >= iDelay && iSpawned < lv2FirePoints.Count && iCounter % 5 == 0)
            {
                SpitFire(lv2FirePoints[iSpawned], iSpawned % 16 == 0);

                iSpawned++;
            }
        }
    }
}
