/*
 * Holds one pet egg's owner, hatching progress, identifier, hatch type and spots, and saves and
 * loads it with a BinaryWriter and BinaryReader. Write and the reading constructor must keep the
 * same field order: identifier, type as an int, progress, then preferred spot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace SoG
{
    public class PetEgg
    {
        public byte byPlayerOwner;
        public float fHatchingProgress;
        public long iArcadiaID;
        public NPCCodex.NPCTypes enTypeToHatch;
        public byte byPreferredSpot;
        public byte byCurrentSpot;


        public PetEgg(byte byPlayerOwner, byte byPreferredSpot, byte byCurrentSpot, float fHatchingProgress, long iArcadiaID, NPCCodex.NPCTypes enTypeToHatch)
        {
            this.byPlayerOwner = byPlayerOwner;
            this.fHatchingProgress = fHatchingProgress;
            this.iArcadiaID = iArcadiaID;
            this.enTypeToHatch = enTypeToHatch;
            this.byPreferredSpot = byPreferredSpot;
            this.byCurrentSpot = byCurrentSpot;
        }

        /// <summary>
        /// byPlayerOwner and byCurrentSpot are not saved. The reader takes the owner as an argument
        /// and leaves the current spot at 0.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(iArcadiaID);
            bw.Write((int)enTypeToHatch);
            bw.Write(fHatchingProgress);
            bw.Write(byPreferredSpot);
        }

        public PetEgg(BinaryReader br, byte byPlayerNumber, int iLoadingIteration = 1000)
        {
            byPlayerOwner = byPlayerNumber;
            iArcadiaID = br.ReadInt64();
            enTypeToHatch = (NPCCodex.NPCTypes)br.ReadInt32();
            fHatchingProgress = br.ReadSingle();
            // Data written before iteration 90 holds no preferred spot, which then stays 0. The
            // default iteration of 1000 always reads it.
            if (iLoadingIteration >= 90)
            {
                byPreferredSpot = br.ReadByte();
            }
        }
    }
}
