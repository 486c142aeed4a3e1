/*
 * Defines one content-manager subclass for each of sixteen spells and skills, all built the same
 * way. Each constructor passes the game's ContentManager to the ISpellContentManager base, picks
 * the SpellCodex.SpellTypes value it serves, and fills the inherited asAssets array with that
 * spell's content paths. These paths are written relative to the content root and have no file
 * extension. None of the classes adds methods or fields of its own. What happens to enType and
 * asAssets after construction belongs to the base class. Paths are grouped by spell level or
 * charge, and one level may have more or fewer entries than the levels next to it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;

#region StaticTouch
namespace SpellAssets
{
    /// <summary>
    /// Serves the static-touch wind spell, whose sprites are split into four charge stages of level
    /// 1.
    /// </summary>
    public class StaticTouchSpellContent : ISpellContentManager
    {
        /// <summary>
        /// The base constructor runs with Content before any line of this body, so the base part
        /// already exists when enType and asAssets are set.
        /// </summary>
        public StaticTouchSpellContent(ContentManager Content)
            : base(Content)
        {
            // This assigns only the constructor's own Content parameter, pointing it at the base's
            // contSpellContent. No later line here reads Content, so the assignment changes
            // neither the base field nor the manager passed in. The same line appears in every
            // class below.
            Content = contSpellContent;
            // Links this asset list to its SpellCodex entry. Nothing in this constructor reads the
            // value back.
            enType = SpellCodex.SpellTypes._Magic_Wind_StaticTouch;

            // Charges 1 to 3 have seven paths each, and charge 4 has six because it has no Upgrade
            // entry, giving 7×3+6 = 27. Entries are ordered by charge, then by effect part.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Static Touch/Level 1/Charge 1/Spawn",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/Cube",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/Particle",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/Explosion",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/StaticA",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/StaticB",
                "Sprites/Spells/Static Touch/Level 1/Charge 1/Upgrade",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/Spawn",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/Cube",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/Particle",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/Explosion",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/StaticA",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/StaticB",
                "Sprites/Spells/Static Touch/Level 1/Charge 2/Upgrade",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/Spawn",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/Cube",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/Particle",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/Explosion",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/StaticA",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/StaticB",
                "Sprites/Spells/Static Touch/Level 1/Charge 3/Upgrade",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/Spawn",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/Cube",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/Particle",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/Explosion",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/StaticA",
                "Sprites/Spells/Static Touch/Level 1/Charge 4/StaticB"
            };
        }
    }
}
#endregion

#region(Focus)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Focus support spell.
    /// </summary>
    public class FocusSpellContent : ISpellContentManager
    {
        public FocusSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            // Set before the list, as in the other classes. The two assignments do not depend on
            // each other.
            enType = SpellCodex.SpellTypes._Magic_Support_Focus;

            // Six paths: a first ground sigil, four particle sizes from Small up to FullFocus, and
            // a full ground sigil.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Focus/Groundsigil2",
                "Sprites/Spells/Focus/Particles/Small",
                "Sprites/Spells/Focus/Particles/Mid",
                "Sprites/Spells/Focus/Particles/Big",
                "Sprites/Spells/Focus/Particles/FullFocus",
                "Sprites/Spells/Focus/GroundsigilFull"
            };
        }
    }
}
#endregion

#region(Taunt)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Taunt support spell.
    /// </summary>
    public class TauntSpellContent : ISpellContentManager
    {
        public TauntSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Support_Taunt;

            // Unlike most lists here, these three paths sit under Sprites/Heroes/Skills. The array
            // holds each asset's content path wherever that asset lives.
            base.asAssets = new string[]
            {
                "Sprites/Heroes/Skills/Taunt/Effect/Bubble",
                "Sprites/Heroes/Skills/Taunt/Effect/EffectPlayer",
                "Sprites/Heroes/Skills/Taunt/Effect/EffectShout"
            };
        }
    }
}
#endregion

#region(Blink)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Blink support spell.
    /// </summary>
    public class BlinkSpellContent : ISpellContentManager
    {
        public BlinkSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Support_Blink;

            // Nine paths: three auras, one effect, two particle sizes, and three target stages
            // named First, Second and Third.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Blink/Aura1",
                "Sprites/Spells/Blink/Aura2",
                "Sprites/Spells/Blink/Aura3",
                "Sprites/Spells/Blink/Effect",
                "Sprites/Spells/Blink/ParticleBig",
                "Sprites/Spells/Blink/ParticleSmall",
                "Sprites/Spells/Blink/TargetFirst",
                "Sprites/Spells/Blink/TargetSecond",
                "Sprites/Spells/Blink/TargetThird"
            };
        }
    }
}
#endregion

#region(Wind Slice)
namespace SpellAssets
{
    /// <summary>
    /// Serves the wind-slice spell. Its content folder is named Wind Slash, so the class name and
    /// the folder name differ.
    /// </summary>
    public class WindSliceSpellContent : ISpellContentManager
    {
        public WindSliceSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Wind_WindSlice;

            // Five paths. Arrow sits outside any level folder. The Down effect and the three slash
            // phases, Start, Mid and End, exist only for level 1.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Wind Slash/Arrow",
                "Sprites/Spells/Wind Slash/Level 1/Effect/Down",
                "Sprites/Spells/Wind Slash/Level 1/Slash/Start",
                "Sprites/Spells/Wind Slash/Level 1/Slash/Mid",
                "Sprites/Spells/Wind Slash/Level 1/Slash/End"
            };
        }


    }
}
#endregion
#region(Plant)
namespace SpellAssets
{
    /// <summary>
    /// Serves the summoned-plant earth spell, with sprites for four levels.
    /// </summary>
    public class EarthPlantSpellContent : ISpellContentManager
    {
        public EarthPlantSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Earth_SummonPlant;

            // Levels 1, 2 and 4 each have five paths. Level 3 adds Up and Down attack directions
            // for seven, giving 5+5+7+5 = 22. The comma after the last entry is allowed in a C#
            // array initializer.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Plant/Level 1/Appear",
                "Sprites/Spells/Plant/Level 1/Disappear",
                "Sprites/Spells/Plant/Level 1/Idle",
                "Sprites/Spells/Plant/Level 1/Attack/Left",
                "Sprites/Spells/Plant/Level 1/Attack/Right",

                "Sprites/Spells/Plant/Level 2/Appear",
                "Sprites/Spells/Plant/Level 2/Disappear",
                "Sprites/Spells/Plant/Level 2/Idle",
                "Sprites/Spells/Plant/Level 2/Attack/Left",
                "Sprites/Spells/Plant/Level 2/Attack/Right",

                "Sprites/Spells/Plant/Level 3/Appear",
                "Sprites/Spells/Plant/Level 3/Disappear",
                "Sprites/Spells/Plant/Level 3/Idle",
                "Sprites/Spells/Plant/Level 3/Attack/Left",
                "Sprites/Spells/Plant/Level 3/Attack/Right",
                "Sprites/Spells/Plant/Level 3/Attack/Up",
                "Sprites/Spells/Plant/Level 3/Attack/Down",

                "Sprites/Spells/Plant/Level 4/Appear",
                "Sprites/Spells/Plant/Level 4/Disappear",
                "Sprites/Spells/Plant/Level 4/Idle",
                "Sprites/Spells/Plant/Level 4/Attack/Left",
                "Sprites/Spells/Plant/Level 4/Attack/Right",
            };
        }
    }
}
#endregion
#region(Two Hand Smash)
namespace SpellAssets
{
    /// <summary>
    /// Serves the two-handed Smash skill. It is registered under a _Skill_ SpellTypes value instead
    /// of a _Magic_ one.
    /// </summary>
    public class TwoHandedSmashSpellContent : ISpellContentManager
    {
        public TwoHandedSmashSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Skill_TwoHanded_Smash;

            // Only levels 3 and 4 appear. Level 4 adds a Trail hit effect to the effect-and-charge
            // pair, giving five paths.
            base.asAssets = new string[]
            {
                "Sprites/Heroes/TwoHanded/Smash/Level 3/HitEffects/Effect",
                "Sprites/Heroes/TwoHanded/Smash/Level 3/Charge",

                "Sprites/Heroes/TwoHanded/Smash/Level 4/HitEffects/Effect",
                "Sprites/Heroes/TwoHanded/Smash/Level 4/Charge",
                "Sprites/Heroes/TwoHanded/Smash/Level 4/HitEffects/Trail"
            };
        }
    }
}
#endregion

#region(Throw)
namespace SpellAssets
{
    /// <summary>
    /// Serves the two-handed Throw skill.
    /// </summary>
    public class TwoHandedThrowSpellContent : ISpellContentManager
    {
        public TwoHandedThrowSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Skill_TwoHanded_Throw;

            // Nineteen entries in total. They cover the shared Spin and Projectile sprites, a
            // level 3 effect, a run of thrown-weapon sprites and Pickup. They also cover the level
            // 4 effect and character effect, three spin sizes, and a return effect.
            base.asAssets = new string[]
            {
                "Sprites/Heroes/TwoHanded/Throw/Spin",
                "Sprites/Heroes/TwoHanded/Throw/Projectile",

                "Sprites/Heroes/TwoHanded/Throw/Level 3/Effect",

                "Sprites/Heroes/TwoHanded/Throw/Weapons/Lantern",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/Broadsword",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/Stick",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/Club",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/GreatAxe",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/Lantern",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/Axe",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/SpikedClub",
                "Sprites/Heroes/TwoHanded/Throw/Weapons/SlimeHammer",

                "Sprites/Heroes/TwoHanded/Throw/Pickup",

                "Sprites/Heroes/TwoHanded/Throw/Level 4/Effect",
                "Sprites/Heroes/TwoHanded/Throw/Level 4/CharacterEffect",
                "Sprites/Heroes/TwoHanded/Throw/Spin/SpinSmall",
                "Sprites/Heroes/TwoHanded/Throw/Spin/SpinMid",
                "Sprites/Heroes/TwoHanded/Throw/Spin/SpinBig",
                "Sprites/Heroes/TwoHanded/Throw/Return/Effect"

            };
        }


    }
}
#endregion

#region(Summon Cloud)
namespace SpellAssets
{
    /// <summary>
    /// Serves the summoned-cloud wind spell.
    /// </summary>
    public class WindCloudSpellContent : ISpellContentManager
    {
        public WindCloudSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Wind_SummonCloud;

            // Seventeen paths. The first is a small shadow taken from a boss's spawn folder. Next
            // come eight for levels 1 and 2, which share one folder. Levels 3 and 4 have four each
            // and no eltest, Lightning, Impact or Hole entries.
            base.asAssets = new string[]
            {

                "Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow",

                "Sprites/Spells/Cloud/Level 1-2/Spawn",
                "Sprites/Spells/Cloud/Level 1-2/eltest",
                "Sprites/Spells/Cloud/Level 1-2/Despawn",
                "Sprites/Spells/Cloud/Level 1-2/Idle",
                "Sprites/Spells/Cloud/Level 1-2/Lightning",
                "Sprites/Spells/Cloud/Level 1-2/Attack",
                "Sprites/Spells/Cloud/Level 1-2/Impact",
                "Sprites/Spells/Cloud/Level 1-2/Hole",

                "Sprites/Spells/Cloud/Level 3/Spawn",
                "Sprites/Spells/Cloud/Level 3/Despawn",
                "Sprites/Spells/Cloud/Level 3/Idle",
                "Sprites/Spells/Cloud/Level 3/Attack",

                "Sprites/Spells/Cloud/Level 4/Spawn",
                "Sprites/Spells/Cloud/Level 4/Despawn",
                "Sprites/Spells/Cloud/Level 4/Idle",
                "Sprites/Spells/Cloud/Level 4/Attack",

            };
        }
    }
}
#endregion


#region(Chain Lightning)
namespace SpellAssets
{
    /// <summary>
    /// Serves the chain-lightning wind spell.
    /// </summary>
    public class ChainLightningSpellContent : ISpellContentManager
    {
        public ChainLightningSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Wind_ChainLightning;

            // Direction effects are listed only for Down, Right and Up. Level 4 adds a Spark and a
            // Lightning sprite, giving five paths.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Chain Lightning/Effect/Down",
                "Sprites/Spells/Chain Lightning/Effect/Right",
                "Sprites/Spells/Chain Lightning/Effect/Up",
                "Sprites/Spells/Chain Lightning/Level 4/Spark",
                "Sprites/Spells/Chain Lightning/Level 4/Lightning"
            };
        }
    }
}
#endregion



#region(Fireball)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Fireball fire spell.
    /// </summary>
    public class FireBallSpellContent : ISpellContentManager
    {
        public FireBallSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Fire_Fireball;

            // Fifteen paths in one flat folder, with the level carried in the file name (Lv1, Lv3,
            // Lv4) instead of a subfolder. The rest are shared launch, impact, explode, three
            // smoke trails and two particles.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Fireball/Impact",
                "Sprites/Spells/Fireball/Lv1Up",
                "Sprites/Spells/Fireball/Lv3Up",
                "Sprites/Spells/Fireball/Lv4Idle",
                "Sprites/Spells/Fireball/Lv4Start",
                "Sprites/Spells/Fireball/Lv4End",
                "Sprites/Spells/Fireball/Launch",
                "Sprites/Spells/Fireball/Lv1Disappear",
                "Sprites/Spells/Fireball/Lv3Disappear",
                "Sprites/Spells/Fireball/Smoke/TrailA",
                "Sprites/Spells/Fireball/Smoke/TrailB",
                "Sprites/Spells/Fireball/Smoke/TrailC",
                "Sprites/Spells/Fireball/Explode",
                "Sprites/Spells/Fireball/Particles/ParticleA",
                "Sprites/Spells/Fireball/Particles/ParticleB"
            };
        }
    }
}
#endregion

#region(Heal)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Heal light spell.
    /// </summary>
    public class HealSpellContent : ISpellContentManager
    {
        public HealSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;

            enType = SpellCodex.SpellTypes._Magic_Light_Heal;

            // Three paths: separate Front and Back layers, plus a Glimmer sprite.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Heal/Front",
                "Sprites/Spells/Heal/Back",
                "Sprites/Spells/Heal/Glimmer"
            };
        }
    }
}
#endregion

#region(Empower)
namespace SpellAssets
{
    /// <summary>
    /// Serves Empower, whose SpellTypes value is the attack buff.
    /// </summary>
    public class EmpowerSpellContent : ISpellContentManager
    {
        public EmpowerSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Support_BuffATK;
            // The attack, speed and defence buff classes each list exactly one Effect sprite.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Empower/Effect"
            };
        }
    }
}
#endregion

#region(Haste)
namespace SpellAssets
{
    /// <summary>
    /// Serves Haste, whose SpellTypes value is the speed buff.
    /// </summary>
    public class HasteSpellContent : ISpellContentManager
    {
        public HasteSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Support_BuffSPD;

            // This path goes through a New subfolder, unlike the Empower and Fortify effects.
            base.asAssets = new string[]
            {
                "Sprites/Spells/Haste/New/Effect"
            };
        }
    }
}
#endregion

#region(Fortify)
namespace SpellAssets
{
    /// <summary>
    /// Serves Fortify, whose SpellTypes value is the defence buff.
    /// </summary>
    public class FortifySpellContent : ISpellContentManager
    {
        public FortifySpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Support_BuffDEF;
            base.asAssets = new string[]
            {
                "Sprites/Spells/Fortify/Effect"
            };
        }
    }
}
#endregion

#region(Ice Nova)
namespace SpellAssets
{
    /// <summary>
    /// Serves the Ice Nova spell, which also draws on the Frost Spike folders.
    /// </summary>
    public class IceNovaSpellContent : ISpellContentManager
    {
        public IceNovaSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;
            enType = SpellCodex.SpellTypes._Magic_Ice_IceNova;

            // Each + joins two literals into a single path, for example "Sprites/Spells/Ice
            // Nova/Level 3/NovaTop". Twenty-three paths in all. Four are Frost Start/End pairs,
            // and six are Nova top and bottom halves for three level groups. One is a hit effect
            // stored under Effects instead of Sprites. Twelve are Frost Spike pieces: types A to
            // C, each with Start and End for Right and Left.
            base.asAssets = new string[]
            {

                "Sprites/Spells/Frost Spike/Frost/TypeA/Start",
                "Sprites/Spells/Frost Spike/Frost/TypeA/End",
                "Sprites/Spells/Frost Spike/Frost/TypeB/Start",
                "Sprites/Spells/Frost Spike/Frost/TypeB/End",

                "Sprites/Spells/" + "Ice Nova/Level 1-2/NovaTop",
                "Sprites/Spells/" + "Ice Nova/Level 1-2/NovaBot",

                "Sprites/Spells/" + "Ice Nova/Level 3/NovaTop",
                "Sprites/Spells/" + "Ice Nova/Level 3/NovaBot",

                "Sprites/Spells/" + "Ice Nova/Level 4/NovaTop",
                "Sprites/Spells/" + "Ice Nova/Level 4/NovaBot",

                "Effects/SpellEffects/" + "Ice Nova/Hit",

                
                "Sprites/Spells/Frost Spike/TypeA/Start/Right",
                "Sprites/Spells/Frost Spike/TypeA/End/Right",
                "Sprites/Spells/Frost Spike/TypeA/Start/Left",
                "Sprites/Spells/Frost Spike/TypeA/End/Left",

                "Sprites/Spells/Frost Spike/TypeB/Start/Right",
                "Sprites/Spells/Frost Spike/TypeB/End/Right",
                "Sprites/Spells/Frost Spike/TypeB/Start/Left",
                "Sprites/Spells/Frost Spike/TypeB/End/Left",

                "Sprites/Spells/Frost Spike/TypeC/Start/Right",
                "Sprites/Spells/Frost Spike/TypeC/End/Right",
                "Sprites/Spells/Frost Spike/TypeC/Start/Left",
                "Sprites/Spells/Frost Spike/TypeC/End/Left"
            };
        }
    }
}
#endregion
