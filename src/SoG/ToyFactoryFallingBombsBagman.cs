using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    /// <summary>
    /// While active, drops a falling bomb into a random one of nine bomb zones (a 3 by 3 grid,
    /// first index column, second row) at a steady interval. Instruction 101 ends it for good.
    /// </summary>
    public class ToyFactoryFallingBombsBagman : Bagman
    {
        public bool bActive;
        public Vector2[,] av2BombZones = new Vector2[3, 3];
        private int iCounter;
        private bool bFinished;

        public ToyFactoryFallingBombsBagman()
        {
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    av2BombZones[x, y] = new Vector2(220 + 100 * x, 120 + 68 * y);
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 101)
            {
                bActive = false;
                bFinished = true;
            }
        }

        public override void Update()
        {
            if (!bActive || bFinished || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            iCounter++;
            if (iCounter % 90 != 0)
                return;
            Vector2 v2Zone = av2BombZones[CAS.RandomInLogic.Next(3), CAS.RandomInLogic.Next(3)];
            Vector2 v2Pos = v2Zone + new Vector2(CAS.RandomInLogic.Next(32) - 16, CAS.RandomInLogic.Next(16) - 8);
            Bomb xBomb = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bomb, v2Pos) as Bomb;
            xBomb.SetInfo_Fall(180, 100);
        }
    }
}
