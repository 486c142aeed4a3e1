/*
 * Spawns an aggressive HornedSkull 3 units above this pile every iSpawnTime frames while bIsActive
 * is set; only non-client roles count and spawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class SkullSpawnerPile : DynamicEnvironment
    {
        public int iSpawnTime = 420;
        public int iCounter;
        public bool bIsActive = true;

        public override void Setup()
        {
            // Moves the render component to the below-sorted layer, so the pile draws under sorted
            // sprites.
            base.Setup();
            xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted( xRenderComponent );
        }

        public override void Update()
        {
            if( !bIsActive )
                return;
            if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
            {
                ++iCounter;
                // Using >= still triggers if iSpawnTime is lowered mid-count; with the default,
                // one skull appears per 420 frames.
                if( iCounter >= iSpawnTime )
                {
                    iCounter = 0;
                    Enemy xSkull = Program.game._EntityMaster_AddEnemy_NoLoot( EnemyCodex.EnemyTypes.HornedSkull, xTransform.v2Pos + new Vector2( 0f, -3f ), 1, 0f, false, Enemy.SpawnEffectType.ClientSpawner, 0f );
                    xSkull.xBehaviour.MakeAgressive();
                }
            }
        }

        public override void OnNetworkInstruction( params float[] p_af )
        {
            float fWhat = p_af[0];
            if( fWhat == 0f )
            {
                bool bActive = p_af[1] == 1f;

            }
        }
    }
}
