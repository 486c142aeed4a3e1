using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A weapon skill on quick slot 1 (as the skills page leaves a learnt skill), charged by
    /// holding C and cast by letting go.
    /// </summary>
    [Collection("game")]
    public class SkillTests
    {
        private readonly GameHost host;

        public SkillTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Stinger with a wooden sword: C held charges it (the one-handed charge start), let go it
        /// lunges (its release casts the skill): the player dashes forward, the stab hits the slime
        /// in its way, its EP is taken, and the dash ends standing.
        /// </summary>
        [Fact]
        public void AStingerChargedAndCastByItsKeyDashesIntoAnEnemy()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEquipment.HaveWeaponAssetsLoaded(), 600));
                host.Run(g =>
                {
                    g.xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_Stinger, 1);
                    g._Spell_Equipped(SpellCodex.SpellTypes._Skill_OneHanded_Stinger, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer);
                    return 0;
                });
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.byAnimationDirection == 1, 30));
                host.Frames(1);
                int iEP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP);

                host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge is StingerSpellCharge, 10));
                host.Frames(30);
                // The slime comes now, so that it has not hopped up to the player before the dash.
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)));
                int iHP = host.Run(g => xSlime.xBaseStats.iHP);
                float fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Spells_StingerInstance), 60));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP) < iEP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X > fX + 5, 30));
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < iHP, 60));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4 && g.xLocalPlayer.xEntity.xCurrentSpellCharge == null, 120));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// Overhead with the Stick, C held to charge level 4 and let go: after its three spins the
        /// end section spins and lands its finisher (knockback 40, no longer non-fatal), which
        /// fells the slime that the non-fatal spins left alive; the player ends standing.
        /// </summary>
        [Fact]
        public void AnOverheadChargedToLevelFourEndsWithItsFinisher()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Stick, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEquipment.HaveWeaponAssetsLoaded(), 600));
                host.Run(g =>
                {
                    g.xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_Overhead, 10);
                    g._Spell_Equipped(SpellCodex.SpellTypes._Skill_TwoHanded_Overhead, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer);
                    return 0;
                });
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.byAnimationDirection == 1, 30));
                host.Frames(1);

                host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => (g.xLocalPlayer.xEntity.xCurrentSpellCharge as OverheadSpellCharge)?.iChargeLevel == 4, 300));
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0)));
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
                _Spells_OverheadInstance xOverhead = null;
                Assert.True(host.FramesUntil(g => (xOverhead = g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_OverheadInstance>().FirstOrDefault()) != null, 30));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4 && !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xOverhead), 300));
                Assert.Equal((40f, false), host.Run(g => (xOverhead.xAtPhase.xStats.fKnockBack, xOverhead.xAtPhase.xStats.bNonFatal)));
                Assert.True(host.Run(g => xSlime.xBaseStats.iHP <= 0));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> The skill learnt at the level and put on quick slot 1, as the skills page leaves it. </summary>
        private void Learn(SpellCodex.SpellTypes enSkill, int iLevel)
        {
            host.Run(g =>
            {
                g.xLocalPlayer.xViewStats.SetSkillLevel(enSkill, (byte)iLevel);
                g._Spell_Equipped(enSkill, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer);
                return 0;
            });
        }

        /// <summary> The weapon equipped, its art loaded, and the player facing right. </summary>
        private void Wield(ItemCodex.ItemTypes enWeapon)
        {
            host.Run(g => { g._Item_Equipped(enWeapon, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
            Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEquipment.HaveWeaponAssetsLoaded(), 600));
            Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.byAnimationDirection == 1, 30));
            host.Frames(1);
        }

        /// <summary>
        /// Berserk Mode cast with the Stick raises ATK; C again ends it, and ATK is back to the
        /// stick's (its attack bonus was left on before).
        /// </summary>
        [Fact]
        public void BerserkModesAttackBonusGoesWhenItEnds()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Wield(ItemCodex.ItemTypes._TwoHanded_Stick);
                Learn(SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode, 1);
                int iATK = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iATK);
                host.Hold(Keys.C, 60);
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Skills_BerserkInstance), 120));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iATK) > iATK);
                host.Press(Keys.C);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Skills_BerserkInstance), 60));
                host.Frames(2);
                Assert.Equal(iATK, host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iATK));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> Ice Nova cast by C hits and chills a slime beside the player. </summary>
        [Fact]
        public void AnIceNovaHitsAndChillsASlimeBesideThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Learn(SpellCodex.SpellTypes._Magic_Ice_IceNova, 1);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                host.Run(g => xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000);
                host.Hold(Keys.C, 20);
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 2000, 90));
                // The nova's freeze chance, where it lands, takes the chill's place (Enemy's hit: no chill on the frozen).
                Assert.True(host.Run(g => xSlime.bFrozen || xSlime.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Million Stabs charged to level 2 (its highest at skill level 1) with a wooden sword, a
        /// 2000-HP slime in front: each stab (a loop of the stab pose) hits it, not only the
        /// first, and once, the first too.
        /// </summary>
        [Fact]
        public void MillionStabsHitsOnEachStab()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Wield(ItemCodex.ItemTypes._OneHanded_WoodenSword);
                Learn(SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs, 1);
                host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => (g.xLocalPlayer.xEntity.xCurrentSpellCharge as MillionStabsSpellCharge)?.iChargeLevel == 2, 300));
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(22, 0)));
                host.Run(g => { xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000; xSlime.xBaseStats.bAllowKnockback = false; return 0; });
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
                int iHits = 0, iStabs = 0, iHP = 2000;
                Assert.True(host.FramesUntil(g =>
                {
                    PlayerRenderComponent xRC = g.xLocalPlayer.xEntity.xRenderComponent;
                    if (xRC.iActiveAnimation / 4 == 31)
                        iStabs = xRC.GetCurrentAnimation().iLoops + 1;
                    if (xSlime.xBaseStats.iHP < iHP)
                        iHits++;
                    iHP = xSlime.xBaseStats.iHP;
                    return g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && xRC.iActiveAnimation < 4;
                }, 600));
                Assert.True(iHits > 1, "hits: " + iHits);
                Assert.Equal(iStabs, iHits);
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Quick Counter started by C: a slime's strike during the hop back is countered (the
        /// charge speeds up) and does not hurt the player.
        /// </summary>
        [Fact]
        public void AQuickCounterCountersASlimesStrikeDuringItsHop()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Wield(ItemCodex.ItemTypes._OneHanded_WoodenSword);
                Learn(SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter, 1);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(16, 0)));
                host.Run(g => { xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000; return 0; });
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge is ShortswingSpellCharge, 10));
                host.Frames(2);
                host.EnemyStrikes(xSlime);
                Assert.Equal(0.35f, host.Run(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge.fChargeSpeedModifier), 3);
                Assert.Equal(iHP, host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP));
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Static Touch cast by C puts orbs round the player; a sword hit (z) on a slime then
        /// fires one at it.
        /// </summary>
        [Fact]
        public void AStaticTouchOrbFiresOnASwordHit()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Wield(ItemCodex.ItemTypes._OneHanded_WoodenSword);
                Learn(SpellCodex.SpellTypes._Magic_Wind_StaticTouch, 1);
                host.Hold(Keys.C, 20);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.xStaticTouchInstance?.lxOrbs.Count > 0 && g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                int iOrbs = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.xStaticTouchInstance.lxOrbs.Count);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0)));
                host.Run(g => { xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000; return 0; });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 2000, 30));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Spells_StaticTouchDamage), 10));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.xStaticTouchInstance.lxOrbs.Count) < iOrbs);
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Death Mark cast by C at a 2000-HP slime in front: it takes its EP once and marks the
        /// slime once; a sword hit (z) fills the mark, which counts down and at its end deals its
        /// own damage to the slime.
        /// </summary>
        [Fact]
        public void ADeathMarkCostsItsEPOnceAndDealsItsDamageAtItsEnd()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Wield(ItemCodex.ItemTypes._OneHanded_WoodenSword);
                Learn(SpellCodex.SpellTypes._Magic_Support_DeathMark, 1);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0)));
                host.Run(g => { xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000; return 0; });
                int iEP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP);
                host.Hold(Keys.C, 20);
                _Spells_DeathMarkInstance xMark = null;
                Assert.True(host.FramesUntil(g => (xMark = g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_DeathMarkInstance>().FirstOrDefault()) != null, 60));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                Assert.Equal(1, host.Run(g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_DeathMarkInstance>().Count()));
                // Its cost once (35), less the little EP regained since.
                Assert.InRange(iEP - host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iEP), SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkEPCost) - 5, SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkEPCost));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xMark.fAccumulatedDamage > 0, 30));
                host.Frames(30);
                int iHP = host.Run(g => xSlime.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xMark), 400));
                Assert.True(host.Run(g => xSlime.xBaseStats.iHP) < iHP);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Summon Plant cast by C beside a 2000-HP slime: the plant bites it, ages and goes at its
        /// end.
        /// </summary>
        [Fact]
        public void ASummonedPlantBitesAgesAndGoes()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.byAnimationDirection == 1, 30));
                Learn(SpellCodex.SpellTypes._Magic_Earth_SummonPlant, 1);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(36, 0)));
                host.Run(g => { xSlime.xBaseStats.iHP = xSlime.xBaseStats.iBaseMaxHP = 2000; xSlime.xBaseStats.bAllowKnockback = false; return 0; });
                host.Hold(Keys.C, 20);
                _Spells_PlantInstance xPlant = null;
                Assert.True(host.FramesUntil(g => (xPlant = g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_PlantInstance>().FirstOrDefault()) != null, 60));
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 2000, 300));
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xPlant), 1500));
                Assert.True(host.Run(g => xPlant.iExistTimer) > 100);
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Frosty Friend cast by C, then dismissed by C: the golem and its spell go, and C casts
        /// it again.
        /// </summary>
        [Fact]
        public void ADismissedFrostyFriendGoesAndCanBeCastAgain()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Learn(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, 1);
                host.Hold(Keys.C, 20);
                _Spells_FrostyFriendInstance xFrosty = null;
                Assert.True(host.FramesUntil(g => (xFrosty = g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_FrostyFriendInstance>().FirstOrDefault())?.xPet != null, 120));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                host.Frames(60);
                NPC xGolem = host.Run(g => xFrosty.xPet);
                host.Press(Keys.C);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xFrosty) && !g.dixNPCList.ContainsValue(xGolem), 120));
                host.Frames(10);
                host.Hold(Keys.C, 20);
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_FrostyFriendInstance>().Any(), 120));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Summon Cloud cast by C, then dismissed by C: the cloud goes, and C casts it again.
        /// </summary>
        [Fact]
        public void ADismissedCloudGoesAndCanBeCastAgain()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Learn(SpellCodex.SpellTypes._Magic_Wind_SummonCloud, 1);
                host.Hold(Keys.C, 20);
                _Spells_CloudInstance xCloud = null;
                Assert.True(host.FramesUntil(g => (xCloud = g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_CloudInstance>().FirstOrDefault()) != null, 120));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xCurrentSpellCharge == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                host.Frames(30);
                host.Press(Keys.C);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xCloud), 120));
                host.Frames(10);
                host.Hold(Keys.C, 20);
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_CloudInstance>().Any(), 120));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
