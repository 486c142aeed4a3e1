/*
 * Base event that resolves a target entity from the level's named entities, plus two steps that
 * act on named enemies directly. Lookup is by string ID when one is set, otherwise by NPC type,
 * and an entity assigned beforehand is kept.
 */
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace CutsceneEvents
{
    public class EntityEvent : CutsceneEvent
    {
        public IEntity xEntity;

        public NPCCodex.NPCTypes enEntityEnum = NPCCodex.NPCTypes.NULL;
        public string sIDByString = "";

        public override void Update() { }

        public override void OnEnter()
        {
            if (sIDByString == "")
            {
                // The entity is filled only when nothing was assigned and the key exists;
                // otherwise xEntity stays null.
                if (xEntity == null && Program.GetTheGame().xLevelMaster.denxNamedEntities.ContainsKey(enEntityEnum))
                {
                    xEntity = Program.GetTheGame().xLevelMaster.denxNamedEntities[enEntityEnum];
                }
            }
            else
            {
                if (xEntity == null && Program.GetTheGame().xLevelMaster.dsxNamedEntities.ContainsKey(sIDByString))
                {
                    xEntity = Program.GetTheGame().xLevelMaster.dsxNamedEntities[sIDByString];
                }
            }
        }
    }

    public class ActivateEnemyEvent : EntityEvent
    {
        public ActivateEnemyEvent(NPCCodex.NPCTypes enEntityEnum)
        {
            this.enEntityEnum = enEntityEnum;
        }

        public override void OnEnter()
        {
            bToBeDestroyed = true;
            // Looks the enemy up itself rather than through the base lookup, and the entity under
            // this type must be an Enemy.
            if (Program.GetTheGame().xLevelMaster.denxNamedEntities.ContainsKey(enEntityEnum))
            {
                (Program.GetTheGame().xLevelMaster.denxNamedEntities[enEntityEnum] as Enemy).xBehaviour.bActive = true;
            }
        }
    }

    public class DestroyAllEnemiesExcept : EntityEvent
    {
        private NPCCodex.NPCTypes[] types;

        public DestroyAllEnemiesExcept(params NPCCodex.NPCTypes[] types)
        {
            this.types = types;
        }

        public override void OnEnter()
        {
            bToBeDestroyed = true;
            List<Enemy> lxToNotDestroy = new List<Enemy>();
            for (int i = 0; i < types.Length; i++)
            {
                // Every listed type must be a key in the named entities; an entry that is not an
                // Enemy is added as null.
                lxToNotDestroy.Add(Program.game.xLevelMaster.denxNamedEntities[types[i]] as Enemy);
            }
            Program.game._EntityMaster_DestroyAllEnemiesExcept(lxToNotDestroy.ToArray());
        }
    }
}
