/*
 * Handles boss instructions for a giant slime fight. The bomb instruction pulls every player, and
 * any summoned wind cloud, that sits at virtual height 500 or more down by 1000, then marks the
 * boss defeated. The dialogue-begin instruction queues a full black fade effect.
 */
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class RogueLikePapaSlimeBag : Bagman
    {
        public SoG.Boss xGigaSlime;
        SoG.Game1 master;
        int iCounter;

        public RogueLikePapaSlimeBag(SoG.Boss xGigaSlime)
        {
            this.xGigaSlime = xGigaSlime;
            master = SoG.Program.game;
        }

        public override void OnAdd()
        {
            SoG.Game1 g = SoG.Program.game;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // The byte is cast to the instruction enum, and any ID not listed here passes through
            // the switch with no effect.
            switch ((SoG.EnemyCodex.EnemyInstructionTypes)byInstructionID)
            {
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Slime3Bomb:
                {
                    foreach (SoG.PlayerView xPV in SoG.Program.game.dixPlayers.Values)
                    {
                        // Only entities raised to 500 or more are lowered. For example, a height
                        // of 1200 becomes 200, while a height of 499 is left as it is.
                        if (xPV.xEntity.xRenderComponent.fVirtualHeight >= 500)
                        {
                            xPV.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                        }
                    }

                    foreach (SoG.ISpellInstance xSpell in SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        // Only wind-cloud spells are checked, and they use the same 500 threshold
                        // and 1000 drop as the players.
                        if (xSpell.enType == SoG.SpellCodex.SpellTypes._Magic_Wind_SummonCloud
                            && xSpell.xRenderComponent.fVirtualHeight >= 500)
                        {
                            xSpell.xRenderComponent.fVirtualHeight -= 1000;
                        }
                    }

                    // This runs after both loops, so every height correction is done before the
                    // boss is flagged defeated.
                    xGigaSlime.bDefeated = true;
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes._Slime_BeginDialogue:
                {
                    // A single TotalBlackFade effect is handed to the effect master, and nothing
                    // in this class removes it.
                    SoG.Program.game._EffectMaster_AddEffect(
                        new SoG.SortedAnimated(
                        Vector2.Zero,
                        SoG.SortedAnimated.SortedAnimatedEffects.TotalBlackFade,
                        SoG.RenderMaster.SubRenderLayer.Unregistered,
                        SoG.Level.WorldRegion.NotLoaded));
                    break;
                }
            }
        }
    }
}
