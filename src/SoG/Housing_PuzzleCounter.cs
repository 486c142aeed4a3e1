/*
 * Shows a number above a housing item as a row of animated digit effects. When the housing GUI
 * closes with no digits present, a countdown starts. When it runs out on the house owner's
 * machine, Update spawns the digits from the player's CalculusDifficulty, and SpawnCat sends the
 * number as instruction 0 so other machines spawn the same digits.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class Housing_PuzzleCounter : DynamicEnvironment
    {
        public HousingItem xOwnerItem;

        public List<SortedAnimated> lxNumberEffects = new List<SortedAnimated>();

        private int iCreateCatIn = 0;

        public void OnHousingGUIExited()
        {
            if (lxNumberEffects.Count == 0)
            {
                // The countdown is 8 Update calls in a local-only game and 30 in a networked one.
                iCreateCatIn = (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly ? 8 : 30);
            }
        }

        public void SpawnCat( int iNumber )
        {
            string strCat = iNumber + "";
            // Pads with leading zeros, so 7 becomes "007". Numbers of 1000 or more keep all their
            // digits and get one effect per digit.
            while (strCat.Length < 3)
                strCat = "0" + strCat;

            for (int i = 0; i < strCat.Length; i++)
            {
                Animation xNumber = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Endless/" + strCat[i]),
                    new Vector2(7f, 21f), 5, 5, 14, 24, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                SortedAnimated xCat = SortedAnimated.CreateChameleon(Vector2.Zero, xNumber);
                Program.game._EffectMaster_AddEffect(xCat);

                xCat.xRenderComponent.xTransform = xTransform;
                xCat.xRenderComponent.fVirtualHeight = 200;
                // Digits sit 12 units apart starting at x 13, so three digits land at 13, 25 and
                // 37, all sharing the item's transform.
                xCat.xRenderComponent.v2OffsetRenderPos = new Vector2(13 + i * 12, 22f);
                lxNumberEffects.Add(xCat);

                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xCat.xRenderComponent, 8, 0.0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1.0f), false);
            }

            // A server or the owner sends the number. A non-owner client that spawned from a
            // received instruction does not, so only the server relays it.
            if ((CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) ||  CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                SendNetworkInstruction(0, iNumber);
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // The owner has already spawned these digits itself.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                return;

            byte byWhat = (byte)p_af[0];
            if (byWhat == 0)
            {
                SpawnCat((int)p_af[1]);
            }
        }

        public override void Update()
        {
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4)
                return;

            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                if (iCreateCatIn > 0)
                {
                    iCreateCatIn--;
                    if (iCreateCatIn == 0)
                    {
                        int iDif = 0;
                        if (CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues.ContainsKey("CalculusDifficulty"))
                            iDif = (int)(CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["CalculusDifficulty"] / 2);

                        SpawnCat(iDif);
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            for (int i = 0; i < lxNumberEffects.Count; i++)
            {
                // Each digit is a separate entry in the effect master, so each one is flagged when
                // the counter is destroyed.
                lxNumberEffects[i].bToBeDestroyed = true;
            }
        }
    }
}
