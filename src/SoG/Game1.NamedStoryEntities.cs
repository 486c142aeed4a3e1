/*
 * Spawns the story entity for an NPC type and stores it in xLevelMaster.denxNamedEntities under
 * that same type, so other code can look it up. Vilya and Slimy are spawned as enemies, Vilya as
 * the Vilya enemy type and Slimy as PapaSlime. Every other type, including MrBag and Fae_Naniva,
 * is spawned as an NPC of that same type. All of them except Slimy are placed at (-10000000,
 * -1000000), well away from normal play, while Slimy is placed at (30000, 30000).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void _EntityMaster_CreateNamedEntity(SoG.NPCCodex.NPCTypes enID)
        {
            if (enID == NPCCodex.NPCTypes.MrBag)
            {
                NPC xBag = _EntityMaster_AddNPC(NPCCodex.NPCTypes.MrBag, new Vector2(-10000000, -1000000));
                xLevelMaster.denxNamedEntities.Add(enID, xBag);
            }
            else if (enID == NPCCodex.NPCTypes.Vilya)
            {
                Enemy xVilya = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(-10000000,
                    -1000000), 1, 0, false, Enemy.SpawnEffectType.Normal, new float[0]);
                xLevelMaster.denxNamedEntities.Add(enID, xVilya);
            }
            else if (enID == NPCCodex.NPCTypes.Slimy)
            {
                Enemy xSlimy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PapaSlime, new Vector2(30000, 30000), 1,
                    0, false, Enemy.SpawnEffectType.Normal, new float[0]);
                xLevelMaster.denxNamedEntities.Add(enID, xSlimy);
            }
            else if (enID == NPCCodex.NPCTypes.Fae_Naniva)
            {
                NPC xNaniva = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Naniva, new Vector2(-10000000, -1000000));
                xLevelMaster.denxNamedEntities.Add(enID, xNaniva);
            }
            else
            {
                // Any type not handled above is spawned as an NPC of that type at the same distant
                // position.
                NPC xNamed = _EntityMaster_AddNPC(enID, new Vector2(-10000000, -1000000));
                xLevelMaster.denxNamedEntities.Add(enID, xNamed);
            }
        }
    }
}
