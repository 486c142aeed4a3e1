/*
 * Moves a skull spell a fixed step per frame and flags it for destruction once it leaves a
 * rectangle. Each live frame registers the player attack phase again, and destruction unregisters
 * it before the base cleanup.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// A small skull that flies straight along v2FlyDir, hurting players it touches, and is gone
    /// once it leaves recDontDestroyWhenInsideHere.
    /// </summary>
    public class _EnemySpells_MiniGhostSkull : ISpellInstance
    {
        public Vector2 v2FlyDir;

        public float fFlyVelocity = 4f;

        public Rectangle recDontDestroyWhenInsideHere;

        public AttackPhase xAttackPhasePlayer;

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            xAttackPhasePlayer.RegisterCurrent();
            xTransform.v2Pos += v2FlyDir * fFlyVelocity;
            // Coordinates are truncated toward zero, and Rectangle.Contains includes the left and
            // top edges but not the right and bottom, so x = 100.7 in a rectangle spanning 0 to
            // 100 counts as outside.
            if (!recDontDestroyWhenInsideHere.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            if (xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }
}
