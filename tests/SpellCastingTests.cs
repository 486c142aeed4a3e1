using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class SpellCastingTests
    {
        private readonly GameHost host;

        public SpellCastingTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Fireball learnt and on quick slot 1 (as the skills page leaves it): holding C charges
        /// it, letting go casts it; the fireball appears, its EP is taken and the charge ends.
        /// </summary>
        [Fact]
        public void ASpellOnQuickSlotOneIsChargedAndCastWithItsKey()
        {
            List<Keys> lenKeysDown = GameHost.lenKeysDown;
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g =>
                {
                    g.xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 1);
                    g._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer);
                    return 0;
                });
                int iEP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP);

                host.Run(() => lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge is FireballSpellCharge, 10));
                host.Frames(40);
                host.Run(() => lenKeysDown.Remove(Keys.C));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x.enType == SpellCodex.SpellTypes._Magic_Fire_Fireball), 60));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP) < iEP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge == null, 60));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
        /// <summary>
        /// The flamethrower activation's animation callback (nothing sets the activation that plays
        /// it, so it is called as the bow's release calls its own) launches its projectile.
        /// </summary>
        [Fact]
        public void TheFlamethrowerActivationsCallbackLaunchesItsProjectile()
        {
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g =>
                {
                    ISpellActivation xActivation = SpellCodex.GetSpellDescription(SpellCodex.SpellTypes._Magic_Fire_Flamethrower).GetActivation();
                    xActivation.xOwnerView = g.xLocalPlayer;
                    xActivation.AnimationActivationCallback("");
                    return 0;
                });
                Assert.Single(host.Run(g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_FireballInstance>().ToList()));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
