/*
 * Maps a spell type value to a new spell object and adds what its own class leaves out, next to a
 * set of static checks that sort type values into ranges. GetSpellInstance asks CreateSpellObject
 * for the object and stores the type and power level on it. It builds a placeholder render
 * component when none exists, then walks the object's public AttackPhase fields by reflection.
 * Each empty one gets colliders, hit layers and, off clients, an immediate registration, as the
 * four class-keyed tables decide. A chain of per-class branches then adds shadows, extra
 * colliders, layers and animation sets with their callbacks; the range checks and random pickers
 * read only enum values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class SpellCodex
    {
        /// <summary>
        /// While set, spell creations sent to clients are marked as happening during a cutscene.
        /// </summary>
        public static bool CreateSpellsThroughCutscenes;

        /// <summary>
        /// A byte-backed enum whose one member has its value given explicitly, so it keeps 133
        /// whatever order members are declared in, and every value of the enum fits in a single
        /// byte.
        /// </summary>
        public enum SpellBits : byte
        {
            SpellAnimationInstruction = 133,
        }

        /// <summary>
        /// The pool GetRandomMeleeOrMagicSpell draws from: 23 entries, thirteen elemental spells
        /// (three each for ice, fire and earth, four for wind) and ten weapon skills (five
        /// two-handed, five one-handed). Utility spells are not in it; they come from
        /// GetRandomUtilitySpell. The order only decides which index maps to which spell, and an
        /// entry listed twice would have twice the chance.
        /// </summary>
        private static readonly SpellTypes[] aenMeleeAndMagicSkills = new SpellTypes[]
        {
            SpellTypes._Magic_Ice_IceSpikes, SpellTypes._Magic_Ice_IceNova, SpellTypes._Magic_Ice_FrostyFriend,
            SpellTypes._Magic_Fire_Fireball, SpellTypes._Magic_Fire_Meteor, SpellTypes._Magic_Fire_Flamethrower,
            SpellTypes._Magic_Earth_EarthSpike, SpellTypes._Magic_Earth_SummonPlant, SpellTypes._Magic_Earth_InsectSwarm,
            SpellTypes._Magic_Wind_SummonCloud, SpellTypes._Magic_Wind_ChainLightning, SpellTypes._Magic_Wind_StaticTouch, SpellTypes._Magic_Wind_WindSlice,
            SpellTypes._Skill_TwoHanded_Overhead, SpellTypes._Skill_TwoHanded_Spin, SpellTypes._Skill_TwoHanded_Throw, SpellTypes._Skill_TwoHanded_Smash, SpellTypes._Skill_TwoHanded_BerserkMode,
            SpellTypes._Skill_OneHanded_Stinger, SpellTypes._Skill_OneHanded_MillionStabs, SpellTypes._Skill_OneHanded_SpiritSlash, SpellTypes._Skill_OneHanded_QuickCounter, SpellTypes._Skill_OneHanded_ShadowClone,
        };

        /// <summary>
        /// Ice, fire, earth and wind spells, 100 to 499.
        /// </summary>
        public static bool IsMagicSkill(SpellTypes enType)
        {
            // The bottom is compared as an enum against the first ice spell, the top as a raw
            // number after a cast to ushort, which makes the range half-open. A value of 499
            // passes and 500 fails, and anything below Ice Spikes fails.
            return enType >= SpellTypes._Magic_Ice_IceSpikes && (ushort)enType < 500;
        }

        /// <summary>
        /// Two-handed and one-handed weapon skills, 1000 to 1299.
        /// </summary>
        public static bool IsMeleeSkill(SpellTypes enType)
        {
            // Half-open like the magic check: Overhead itself is included and
            // _Skill_CombatPassive1 itself is not, so every value from the first two-handed skill
            // up to just below the first combat passive counts.
            return enType >= SpellTypes._Skill_TwoHanded_Overhead && enType < SpellTypes._Skill_CombatPassive1;
        }

        /// <summary>
        /// The learnable light and support spells, from Heal to Taunt.
        /// </summary>
        public static bool IsUtilitySkill(SpellTypes enType)
        {
            // Closed at both ends, unlike the two checks above: Heal and Taunt pass, as does every
            // value between them. GetRandomUtilitySpell draws from exactly this span.
            return enType >= SpellTypes._Magic_Light_Heal && enType <= SpellTypes._Magic_Support_Taunt;
        }

        public static bool IsOffensive(SpellTypes enType)
        {
            // Utility spells are left out: a value is offensive only through the magic range or
            // the weapon-skill range. Heal therefore gives false here, while DoesCostEP gives true
            // for it.
            return IsMagicSkill(enType) || IsMeleeSkill(enType);
        }

        public static bool DoesCostEP(SpellTypes enType)
        {
            // The union of all three ranges, tested in order, with the first match ending the
            // call; a type outside all of them, such as a talent or a hidden entry, costs no EP by
            // this test.
            return IsMagicSkill(enType) || IsMeleeSkill(enType) || IsUtilitySkill(enType);
        }

        public static bool IsTalent(SpellTypes enType)
        {
            // Inclusive at both ends, with _Talent_Last as the top marker, so a value counts as a
            // talent only if it lies at or below that marker.
            return enType >= SpellTypes._Talent_QuickReflexes && enType <= SpellTypes._Talent_Last;
        }

        public static bool IsHidden(SpellTypes enType)
        {
            // The same closed-range test as IsTalent, bounded by the first max-HP penalty and
            // _Hidden_Last.
            return enType >= SpellTypes._Hidden_MaxHPPenalty1 && enType <= SpellTypes._Hidden_Last;
        }

        /// <summary>
        /// Each magic school has its own block of a hundred values.
        /// </summary>
        public static bool IsSameElement(SpellTypes enA, SpellTypes enB)
        {
            // Integer division drops the last two digits, putting each value in a block a hundred
            // wide. For example, 104 and 199 both give 1 and match, while 199 and 200 give 1 and 2
            // and do not. The test does not check that the values are magic: any two values in one
            // block match, two weapon skills from 1000 to 1099 included, and every value below 100
            // falls in block 0.
            return (ushort)enA / 100 == (ushort)enB / 100;
        }

        public static SpellTypes GetRandomMeleeOrMagicSpell(Random rand)
        {
            // Random.Next with one argument returns 0 up to one less than the length, so each of
            // the 23 entries has the same chance, 1 in 23. The Random passed in is used as it is,
            // so callers sharing one instance share its sequence.
            return aenMeleeAndMagicSkills[rand.Next(aenMeleeAndMagicSkills.Length)];
        }

        public static SpellTypes GetRandomUtilitySpell(Random rand)
        {
            // Random.Next's upper bound is exclusive, so the +1 makes Taunt itself reachable;
            // without it the draw would stop one value short. Every integer from Heal's value to
            // Taunt's is equally likely and is cast straight back to SpellTypes.
            return (SpellTypes)rand.Next((int)SpellTypes._Magic_Light_Heal, (int)SpellTypes._Magic_Support_Taunt + 1);
        }

        /// <summary>
        /// An empty call does nothing, and passing a null array makes the foreach throw before any
        /// spell is built.
        /// </summary>
        public static void PreLoadMany(params SpellTypes[] aenTypes)
        {
            foreach (SpellTypes enType in aenTypes)
            {
                // Each type is built with power level 1 and the NotLoaded region, and the returned
                // object is dropped. Only what creation does on the way remains afterwards, such
                // as the texture loads SmallShadow makes for clouds, coins and fire spits.
                GetSpellInstance(enType, 1, Level.WorldRegion.NotLoaded);
            }
        }

        /// <summary>
        /// Phases whose spell class places a second hitbox (lxCurrentColliders[1]) of its own.
        /// </summary>
        private static readonly Dictionary<Type, string[]> dxasPhasesWithTwoHitboxes = new Dictionary<Type, string[]>
        {
            { typeof(_Spells_ArrowInstance), new string[] { "xAttackPhaseEnvironment" } },
            { typeof(_Spells_FlamethrowerInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_InsectSwarmInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_Spells_SmashInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_Spells_PlantInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_EnemySpells_MossClumpSporeVine), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ReplicatingThornSpore), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_MushroomSpawnSpore), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ThornSpore), new string[] { "xAttackPhasePlayer" } },
        };

        /// <summary>
        /// Phases whose spell class sizes its hitbox as a box (Quick Counter's strike sets the
        /// width and height of lxCurrentColliders[0] facing up or down). No file pins the size
        /// the other directions keep: 24 by 24, a plain pick.
        /// </summary>
        private static readonly Dictionary<Type, string[]> dxasPhasesWithBoxHitbox = new Dictionary<Type, string[]>
        {
            { typeof(_Spells_ShortswingInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_EnemySpells_MarinoShadowDash), new string[] { "xAttackPhasePlayer" } },
        };

        /// <summary>
        /// Phases of projectiles (the enemies' and the players') that hit from the moment they are
        /// made: their casters set the layers they hit and their own code only unregisters them (at
        /// the end, on a hit, or outside an activation area, to register again inside it; Ice
        /// Spikes' level-4 charge registers its phase again after adding a sphere, Earth Spike's
        /// level 4 for its second strike). Spells that register a phase themselves only at a later
        /// moment (a landing, a delay) are not listed for it.
        /// </summary>
        private static readonly Dictionary<Type, string[]> dxasPhasesRegisteredOnCreation = new Dictionary<Type, string[]>
        {
            { typeof(_Spells_FireballInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_IcespikeInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_EarthSpikeInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_IceNovaInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_Spells_ArrowInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Skills_SplittingArrowInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_Wand_OneHandBasicInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_Wand_TwoHandBasicInstance), new string[] { "xAttackPhaseEnemy", "xAttackPhaseEnvironment" } },
            { typeof(_Spells_MeteorBurnedGround), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_Spells_BadgeNovaInstance), new string[] { "xAttackPhaseEnemy" } },
            { typeof(_Spells_BadgeSpinningFan), new string[] { "xAttackPhase" } },
            { typeof(_EnemySpells_JackLanternProjectile), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_CacuteProjectile), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_SmallSnowBall), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_BallSparkSpark), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_HalloweedRoot), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_SeasonMageProjectile), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_SummerElderRoot), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_GenericStraightBullet), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_SeedBullet), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_PGTestGuardableProjectileRoguelike), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_GenericOrbitBullet), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_DelayedHomingBullet), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_PhasemanSpecialProjectile), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_HomingTwilightSpark), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ZhamlaMeteorBurnedGround), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_GasCloud), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_LinearShockwave), new string[] { "xAttackPhasePlayer", "xAttackPhaseEnvironment" } },
            { typeof(_EnemySpells_ZhamlaInfernoWind), new string[] { "xAttackPhasePlayer", "xAttackPhaseStatic" } },
        };

        /// <summary>
        /// Phases that strike the players (their OnAttackHit and stats are made for them) but
        /// whose casters set only their stats (the inferno wind's static phase, whose hits with
        /// no stats make it burst, strikes the walls): the layers are given here.
        /// </summary>
        private static readonly Dictionary<Type, string[]> dxasPhasesHittingPlayers = new Dictionary<Type, string[]>
        {
            { typeof(_EnemySpells_SummerHydraFire), new string[] { "xAttackPhase" } },
            { typeof(BishopWeaponThrow_Straight), new string[] { "xAttackPhasePlayer" } },
            { typeof(BishopJavelinToss), new string[] { "xAttackPhasePlayer" } },
            { typeof(DalbedexWeaponThrow_Straight), new string[] { "xAttackPhasePlayer" } },
            { typeof(TeddyFreddyWeaponThrow), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ElmevoReboundWeaponThrow), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_MimicFireSpit), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_MiniGhostSkull), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_MossClumpSporeVine), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_MushroomSpawnSpore), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ReplicatingThornSpore), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_Rocket), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ZhamlaDelayedLightningBolt), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_GigaEarthSpike), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_GenericObjectFlyingInArc), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ZhamlaCloneDash), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ZhamlaCloud), new string[] { "xAttackPhase_ContinuousBeam" } },
            { typeof(_EnemySpells_ZhamlaFrostySlam), new string[] { "xAttackPhase" } },
            { typeof(_EnemySpells_ZhamlaSwordThrow), new string[] { "xAttackPhasePlayer" } },
            { typeof(_EnemySpells_ZhamlaInfernoWind), new string[] { "xAttackPhasePlayer" } },
        };

        /// <summary>
        /// Uses the same defaults PreLoadMany passes: power level 1 and
        /// Level.WorldRegion.NotLoaded.
        /// </summary>
        public static ISpellInstance GetSpellInstance(SpellTypes enType)
        {
            return GetSpellInstance(enType, 1, Level.WorldRegion.NotLoaded);
        }

        /// <summary>
        /// Creates the spell class of a type, with a blank placeholder animation for each of the
        /// four directions and, for every xAttackPhase... or xDummyPhase field the class leaves
        /// empty, a phase with one small hitbox on the spell (a box where dxasPhasesWithBoxHitbox
        /// lists it), registered at once where dxasPhasesRegisteredOnCreation lists it. The caster
        /// sets the layers it hits, save where dxasPhasesHittingPlayers lists it.
        /// </summary>
        public static ISpellInstance GetSpellInstance(SpellTypes enType, int iPowerLevel, Level.WorldRegion enOverrideRegion)
        {
            // Every branch of CreateSpellObject returns a new object, the default case a plain
            // ISpellInstance. So xSpell is never null below, and each call yields a fresh spell
            // that no earlier call shares.
            ISpellInstance xSpell = CreateSpellObject(enType);
            // Stored even on a plain default instance. Several type values share one class (six
            // arrow values, for instance), so enType is what still tells them apart afterwards.
            xSpell.enType = enType;
            // Stored as given, with no range check. None of the setup below reads it, so the
            // per-class branches build the same colliders and animations at any power level.
            xSpell.iPowerLevel = iPowerLevel;
            // A class whose constructor already made its render component keeps that component,
            // and the placeholders are made only when it is null. Either way the field is set once
            // this block ends, which the branches further down rely on when they write into
            // dixAnimations.
            if (xSpell.xRenderComponent == null)
            {
                xSpell.xRenderComponent = new AnimatedRenderComponent(xSpell);
                // The renderer is given the spell's transform, the same one every collider below
                // is built on, so what is drawn and what hits use one position.
                xSpell.xRenderComponent.xTransform = xSpell.xTransform;
                // Four placeholders, IDs 0 to 3, each using its ID as its direction byte too, so
                // animation 2 carries direction 2.
                for (ushort i = 0; i < 4; i++)
                {
                    xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, (byte)i, RenderMaster.txNullTex, Vector2.Zero, 4, 1, 1, 1, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                }
                // Makes placeholder 0 the current animation. Branches below that replace ID 0
                // (plant, worm, drop) switch to it again with RestartIfPlaying, because 0 is
                // already current by then.
                xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            // Only public instance fields are scanned, so a phase kept in a private or static
            // field is never filled here and has to come from the class itself.
            foreach (FieldInfo xField in xSpell.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Any one of three tests skips the field: it is not an AttackPhase, its name
                // neither starts with xAttackPhase nor equals xDummyPhase, or it already holds a
                // phase. A phase the constructor built is left as it is, and a second pass over
                // the same object would fill nothing. A name such as xAttackPhase_ContinuousBeam
                // passes the name test, which the Zhamla cloud's entry in dxasPhasesHittingPlayers
                // needs.
                if (xField.FieldType != typeof(AttackPhase) || !(xField.Name.StartsWith("xAttackPhase") || xField.Name == "xDummyPhase") || xField.GetValue(xSpell) != null)
                {
                    continue;
                }
                // One new phase per empty field, created with this spell as its owner. All of its
                // colliders are built on the spell's transform, so they move with the spell.
                AttackPhase xPhase = new AttackPhase(xSpell);
                string[] asBoxHitboxes;
                // The lookup keys on the exact runtime class from GetType, so a subclass of a
                // listed class gets the default sphere, unlike the is tests further down, which
                // also match subclasses. The field name must be in the class's array as well. For
                // example, _Spells_ShortswingInstance gets the 24 by 24 box only on
                // xAttackPhaseEnemy, and any other empty phase of it gets the 8-radius sphere.
                if (dxasPhasesWithBoxHitbox.TryGetValue(xSpell.GetType(), out asBoxHitboxes) && Array.IndexOf(asBoxHitboxes, xField.Name) >= 0)
                    xPhase.AddCollider(new BoxCollider(24, 24, 0f, Vector2.Zero, xSpell.xTransform, 0f, xSpell));
                else
                    xPhase.AddCollider(new SphereCollider(8f, Vector2.Zero, xSpell.xTransform, 0f, xSpell));
                string[] asTwoHitboxes;
                // Adds a second collider after the first, on the same exact-class and field-name
                // match. The arrow's xAttackPhaseEnvironment ends with two 8-radius spheres and
                // its xAttackPhaseEnemy with one, since only the environment name is listed for
                // _Spells_ArrowInstance. The flamethrower is the one class listed here with two
                // names, so both of its phases get the second sphere.
                if (dxasPhasesWithTwoHitboxes.TryGetValue(xSpell.GetType(), out asTwoHitboxes) && Array.IndexOf(asTwoHitboxes, xField.Name) >= 0)
                {
                    xPhase.AddCollider(new SphereCollider(8f, Vector2.Zero, xSpell.xTransform, 0f, xSpell));
                }
                // The phase is stored in its field before layers are added or it is registered.
                // The class branches below add their layers by reading the field back, so they see
                // only phases that exist by this point.
                xField.SetValue(xSpell, xPhase);
                string[] asHittingPlayers;
                // Listed phases get the Players layer here. The inferno wind is listed for
                // xAttackPhasePlayer only, so its xAttackPhaseStatic fails this test and falls to
                // the next one, which gives it StaticEnvironment instead. Every other phase leaves
                // this step with no layer, and a few get theirs in the class branches below.
                if (dxasPhasesHittingPlayers.TryGetValue(xSpell.GetType(), out asHittingPlayers) && Array.IndexOf(asHittingPlayers, xField.Name) >= 0)
                    xPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                else if (xSpell is _EnemySpells_ZhamlaInfernoWind && xField.Name == "xAttackPhaseStatic")
                    xPhase.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                string[] asRegistered;
                // Registration happens only when this process is not a network client; on a client
                // the phase is built and given its colliders and table layers but stays
                // unregistered. The name must match too, so the fireball registers both its enemy
                // and environment phases, while the ice nova registers only its enemy phase.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && dxasPhasesRegisteredOnCreation.TryGetValue(xSpell.GetType(), out asRegistered) && Array.IndexOf(asRegistered, xField.Name) >= 0)
                {
                    // Registers the phase with the colliders and any table layer set in the steps
                    // above. Layers a class branch adds later go onto an already registered phase.
                    xPhase.RegisterCurrent();
                }
            }
            // The insect swarm moves and finds its targets with a collision component of its own,
            // whose movement collider its charge registers; the summoned cloud fades its shadow
            // with itself, registers it again after a zone change (RefreshPersistent), and strikes
            // enemies and breakables with its phase, whose layers no charge sets; a smash's travel
            // rides the enemy it knocks away with a ghost collider, whose wall hits it takes
            // (OnMovementCollision) and whose radius follows the enemy's sphere. Plain picks, no
            // file pins them: spheres of radius 6 and 8, the small single shadow.
            if (xSpell is _Spells_InsectSwarmInstance)
                (xSpell as _Spells_InsectSwarmInstance).xCollisionComponent.AddMovementCollider(new SphereCollider(6f, Vector2.Zero, xSpell.xTransform, 0f, xSpell));
            else if (xSpell is _Spells_CloudInstance)
            {
                // Reached for _Spells_CloudInstance or any subclass of it. All four cloud type
                // values map to that class, so each gets this same shadow, layers and dismissal
                // animations.
                _Spells_CloudInstance xCloud = xSpell as _Spells_CloudInstance;
                // Each cloud gets its own shadow, loaded and registered by SmallShadow at the
                // moment the cloud is made.
                xCloud.xShadowComponent = SmallShadow(xSpell);
                // Reads the enemy phase back from its field, so it relies on the field loop above
                // having run. A phase filled there gets these two layers on top of its single
                // 8-radius sphere, and it is never registered at creation, since the cloud is not
                // in dxasPhasesRegisteredOnCreation.
                xCloud.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xCloud.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // Dismissed, it dies facing right or left (2 and 3, and 12, 13 and 22, 23 for the
                // charge levels 3 and 4 its Kill adds 10 and 20 for) and is gone at the end
                // (callback 0). Six frames are a pick like the placeholders above.
                foreach (ushort i in new ushort[] { 2, 3, 12, 13, 22, 23 })
                    xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, (byte)(i % 2 == 0 ? 1 : 3), RenderMaster.txNullTex, Vector2.Zero, 4, 6, 1, 1, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 0)));
            }
            else if (xSpell is _Spells_PlantInstance)
            {
                // The plant of each charge level (sets at 0, 5, 10 and 17) comes up (0: the plant
                // waits through it) and stands (1), or vanishes (2: callback 0 at the end moves it
                // or, dying, ends it); bronze bites to the left and right (3, 4: callback 1 turns
                // its bite on, callback 2 off), silver shoots its seed at the enemy each way (13
                // to 16: callback 3), each going back to standing. Its bite hits enemies. Lengths
                // (8 frames up, a bite or a shot, 6 vanishing, the callbacks on frames 3 and 6,
                // the shot's on 4) are picks like the placeholders above.
                (xSpell as _Spells_PlantInstance).xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                // Four sets of IDs, one per starting value: each set uses s, s+1 and s+2, and the
                // first two sets also use s+3 and s+4. Traced: s=0 fills 0 to 4, s=5 fills 5 to 9,
                // s=10 fills 10 to 12 and s=17 fills 17 to 19. That leaves 13 to 16 free for the
                // seed shots below, so no set overwrites another.
                foreach (ushort s in new ushort[] { 0, 5, 10, 17 })
                {
                    // Rises on direction 2, is held on its last frame, then switches to s+1 by
                    // itself, so 0 leads to 1, 5 to 6, 10 to 11 and 17 to 18.
                    xSpell.xRenderComponent.dixAnimations[s] = new Animation(s, 2, RenderMaster.txNullTex, Vector2.Zero, 4, 8, 1, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, s + 1)));
                    // The standing animation: direction 2, four repeating frames and no
                    // instructions. Only a switch from outside, or a bite or shot ending, moves
                    // the plant off it.
                    xSpell.xRenderComponent.dixAnimations[(ushort)(s + 1)] = new Animation((ushort)(s + 1), 2, RenderMaster.txNullTex, Vector2.Zero, 4, 4, 1, 1, 0, 0, 4, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    // The vanish animation: when it ends, callback 0 fires and nothing switches
                    // onward, so what follows depends on that callback alone.
                    xSpell.xRenderComponent.dixAnimations[(ushort)(s + 2)] = new Animation((ushort)(s + 2), 2, RenderMaster.txNullTex, Vector2.Zero, 4, 6, 1, 1, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 0)));
                    // The s < 10 test sits in the loop condition, so for s=10 and s=17 the body
                    // never runs. For s=0, i runs 3 then 4; for s=5, it runs 8 then 9. The first
                    // of each pair gets direction 3 and the second direction 1. Each bite calls
                    // back 1 on frame 3 and 2 on frame 6, then switches back to its set's standing
                    // ID, s+1.
                    for (ushort i = (ushort)(s + 3); s < 10 && i <= s + 4; i++)
                        xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, (byte)(i == s + 3 ? 3 : 1), RenderMaster.txNullTex, Vector2.Zero, 4, 8, 1, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 2)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, s + 1)));
                }
                // Four shots, IDs 13 to 16, taking directions 0 to 3 from i - 13 (13 gives 0, 16
                // gives 3). Each fires callback 3 on frame 4 and returns to 11, the standing
                // animation of the set that starts at 10.
                for (ushort i = 13; i <= 16; i++)
                    xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, (byte)(i - 13), RenderMaster.txNullTex, Vector2.Zero, 4, 8, 1, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 4), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, 11)));
                // Animation 0 was replaced above, and 0 may already be the current ID from the
                // render component's setup. RestartIfPlaying makes the new rising animation start
                // from its first frame.
                xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xSpell is _EnemySpells_MimicCoin)
            {
                // The mimic's coin scales and fades its shadow as it flies and unregisters it when
                // destroyed (the mimic shows it as it spews the coin), and strikes the players it
                // lands on with its phase, whose layers its mimic does not set. The small single
                // shadow is a pick.
                _EnemySpells_MimicCoin xCoin = xSpell as _EnemySpells_MimicCoin;
                // The coin keeps its shadow in xShadow; SmallShadow has already registered it in
                // the shadow layer before it is stored here.
                xCoin.xShadow = SmallShadow(xSpell);
                // Reads the player phase back from its field, so the field loop above must already
                // have filled it. Players is added on top of whatever layers the phase holds; the
                // coin appears in none of the four tables, so a phase filled above holds none and
                // is unregistered.
                xCoin.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            else if (xSpell is _EnemySpells_MimicFireSpit)
            {
                // The fire spit (the mimic's fire balls, the bishop's fire toss) shows and scales
                // its shadow as it flies and unregisters it when destroyed. The small single
                // shadow is a pick.
                (xSpell as _EnemySpells_MimicFireSpit).xShadow = SmallShadow(xSpell);
            }
            else if (xSpell is _Spells_SmashTravelInstance)
                (xSpell as _Spells_SmashTravelInstance).colMoveCollider = new SphereCollider(8f, Vector2.Zero, xSpell.xTransform, 0f, xSpell);
            else if (xSpell is _EnemySpells_GasCloud)
            {
                // A gas cloud blinds, poisons, corrodes or burns the players it touches
                // (OnAttackHit); its casters set only its size, its collider's layer and its
                // parameters.
                (xSpell as _EnemySpells_GasCloud).xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            else if (xSpell is _EnemySpells_ArbitraryCircularExplosion)
            {
                // A blast hits the players and breakables unless told otherwise: its casters (an
                // echo's slash, a bomb) set only its size and stats, and
                // _Spells_CreateArbitraryCircularExplosion takes the breakables off when asked.
                (xSpell as _EnemySpells_ArbitraryCircularExplosion).xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                (xSpell as _EnemySpells_ArbitraryCircularExplosion).xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            }
            else if (xSpell is _Spells_BadgeSpinningFan)
            {
                // The spinning fan pin's fan cuts the enemies it passes: its watcher
                // (InstantiatePinEffectAfterDelay) sets only its stats.
                (xSpell as _Spells_BadgeSpinningFan).xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Enemies);
            }
            else if (xSpell is _EnemySpells_WinterHydraBreath)
            {
                // The winter hydras' breath freezes the players it lands on (OnAttackHit): its
                // casters (SeasonHydraAI, SoloHydraAI) set only its damage.
                (xSpell as _EnemySpells_WinterHydraBreath).xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            else if (xSpell is _EnemySpells_MarinoShadowDash)
            {
                // Marino's shadow dash hits the players in its path (its caster, MarinoOneAI, sets
                // its damage) and sizes its box along the dash. It appears (12 to 15, by its
                // facing up, right, down, left), spins (5007), starts its dash (84 to 87: callback
                // 5 at the end sends it) and dashes (88 to 91). Lengths (4 frames, 3 for the start)
                // are picks.
                (xSpell as _EnemySpells_MarinoShadowDash).xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                // Thirteen IDs: 12 to 15, the spin 5007, 84 to 87 and 88 to 91. Each takes its
                // direction from iID % 4: 12 gives 0 and 15 gives 3, 84 gives 0 and 91 gives 3,
                // and 5007 gives 3, since 5007 is 4 times 1251 plus 3.
                foreach (ushort iID in new ushort[] { 12, 13, 14, 15, 5007, 84, 85, 86, 87, 88, 89, 90, 91 })
                {
                    // Only 84 to 87 differ: three frames held at the end, with callback 5 when
                    // they finish. Every other ID gets four looping frames and an empty
                    // instruction array.
                    xSpell.xRenderComponent.dixAnimations[iID] = new Animation(iID, (byte)(iID % 4), RenderMaster.txNullTex, Vector2.Zero, 4, iID >= 84 && iID <= 87 ? 3 : 4, 1, 1, 0, 0, 4, iID >= 84 && iID <= 87 ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        iID >= 84 && iID <= 87 ? new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5)) } : new AnimationInstruction[0]);
                }
            }
            else if (xSpell is _EnemySpells_AutumnHydraHomingShot)
            {
                // The autumn hydras' homing shot hits the player it chases (OnAttackHit bursts
                // it): its casters (SeasonHydraAI, SoloHydraAI) add only the neutrals' layer.
                (xSpell as _EnemySpells_AutumnHydraHomingShot).xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                // Its Update trails and its OnDestroy bursts its spores, which nothing added: five
                // small autumn particles on a ring of 8 around it (count, radius and look are picks).
                for (int i = 0; i < 5; i++)
                    (xSpell as _EnemySpells_AutumnHydraHomingShot).AddSpore(SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnProjectile_SmallParticle, 8f * new Vector2((float)Math.Cos(i * MathHelper.TwoPi / 5), (float)Math.Sin(i * MathHelper.TwoPi / 5)));
            }
            else if (xSpell is _EnemySpells_GiantWormOstkrok)
            {
                // The worm's ostkrok digs up (0 facing right, 1 left, as SetInfo picks): near its
                // end the ground bursts (callback 0), at its end the head is up (callback 1: it
                // blocks and hurts) and it stands (2 right, 3 left), open to hits from their start
                // (callback 2). Once its time is out it sinks (4 right, 5 left): shut to hits at
                // once (callback 3), ended at the end (callback 4). Its code reads each one's
                // facing. Lengths (12 frames up, 4 standing, 1 sinking) are picks like the
                // placeholders above.
                for (ushort i = 0; i < 6; i++)
                {
                    // Even IDs face direction 1 and odd IDs direction 3, so each pair (0 and 1, 2
                    // and 3, 4 and 5) is one stage in both facings.
                    byte byDirection = (byte)(i % 2 == 0 ? 1 : 3);
                    // Three stages by ID. 0 and 1 dig up, calling back 0 on frame 10 and 1 at the
                    // end, then switch to i + 2, so 0 leads to 2 and 1 to 3. 2 and 3 loop four
                    // frames with callback 2 at each start. 4 and 5 last one frame, with callback
                    // 3 at the start and 4 at the end. Nothing here switches from the standing
                    // pair to the sinking pair.
                    if (i < 2)
                        xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, byDirection, RenderMaster.txNullTex, Vector2.Zero, 4, 12, 1, 1, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 10), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 0)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, i + 2)));
                    else if (i < 4)
                        xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, byDirection, RenderMaster.txNullTex, Vector2.Zero, 4, 4, 1, 1, 0, 0, 4, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 2)));
                    else
                        xSpell.xRenderComponent.dixAnimations[i] = new Animation(i, byDirection, RenderMaster.txNullTex, Vector2.Zero, 4, 1, 1, 1, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 4)));
                }
                // Restarts the rebuilt ID 0, so a new worm starts on the right-facing dig with its
                // frame-10 and end callbacks ahead of it.
                xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xSpell is _EnemySpells_HauntieEctoplasmDrop)
            {
                // The hauntie's drop hangs from it (HauntieAI gives it the hauntie's transform),
                // lets go (callback 0: it stays where it fell), lays its puddles as it lands
                // (callback 1) and is gone at its end, some frames later, so that a client's drop
                // (made later, from HauntieAI's message 4) is still there for the host's puddles.
                // Lengths (frame 3, frame 6, 12 frames) are picks like the placeholders above.
                xSpell.xRenderComponent.dixAnimations[0] = new Animation(0, 0, RenderMaster.txNullTex, Vector2.Zero, 4, 12, 1, 1, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1)));
                // Restarts the rebuilt animation 0 from its first frame, so the callbacks on
                // frames 3 and 6 and the end event run in that order from the drop's creation.
                xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xSpell is _EnemySpells_MushroomSpawnSpore || xSpell is _EnemySpells_ReplicatingThornSpore)
            {
                // A landed spore (the troll's mushroom spores, the mother plant's thorn spore)
                // bursts (104): its phase hits the players on it from callback 1 to 2, and at the
                // end callback 10 grows its mushroom or thorn. Lengths (frames 2 and 5 of 8) are
                // picks like the placeholders above.
                xSpell.xRenderComponent.dixAnimations[104] = new Animation(104, 0, RenderMaster.txNullTex, Vector2.Zero, 4, 8, 1, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 2), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 10)));
            }
            else if (xSpell is _EnemySpells_MossClumpSporeVine)
            {
                // The moss clump's and the troll's spore vines burst where they land (4: callback
                // 10 at the end blows them up through Recall). Its length is a pick like the placeholders above.
                xSpell.xRenderComponent.dixAnimations[4] = new Animation(4, 0, RenderMaster.txNullTex, Vector2.Zero, 4, 8, 1, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 10)));
            }
            // Returned with every empty public phase field filled and, on a client, none of them
            // registered.
            return xSpell;
        }

        /// <summary> The small single shadow a spell's flight shows, registered in the shadow layer under it. </summary>
        private static StaticRenderComponent SmallShadow(ISpellInstance xSpell)
        {
            // Loads the shadow texture through CAS.RegionContent on each call and builds the
            // component on the spell's transform, so the shadow follows the spell as it moves.
            StaticRenderComponent xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xSpell.xTransform);
            // Registered at layer value 60 before it is returned, so callers only store the
            // component; each call adds one more registered shadow.
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
            return xShadow;
        }

        /// <summary>
        /// Types without a class of their own (talents, passives, hidden penalties) give a plain
        /// instance. _EnemySkill_OrbitBullet_Fat, _EnemySkill_AutumnMageProjectile and
        /// _EnemySkill_CacuteProjectile are created by number in the behaviours as an explosion, a
        /// shockwave and a fire spit.
        /// </summary>
        private static ISpellInstance CreateSpellObject(SpellTypes enType)
        {
            // A flat switch from type value to class, where many values share one class. The setup
            // in GetSpellInstance is keyed on the class, so all values in a group get the same
            // phases, colliders and animations and differ only by the enType stored afterwards.
            switch (enType)
            {
                // Six values make the same arrow class. Its enemy phase is registered at creation
                // with one sphere, and its environment phase is registered with two.
                case SpellTypes._Skill_Bow_ShootArrow:
                case SpellTypes._Arrow:
                case SpellTypes._BaseArrow:
                case SpellTypes.MachineBow:
                case SpellTypes._Magic_Air_Arrow:
                case SpellTypes.Archer_Spell:
                    return new _Spells_ArrowInstance();
                // The splitting arrow has its own class, registered at creation on its enemy and
                // environment phases like the plain arrow, but with one sphere on each.
                case SpellTypes._Skill_Bow_SplittingArrow:
                    return new _Skills_SplittingArrowInstance();
                case SpellTypes._Skill_Bow_MachineBow:
                case SpellTypes.Skills_MachineBow:
                    return new _Skills_MachineBowInstance();
                // Ice Spikes, Fireball and Earth Spike each have a class listed for both enemy and
                // environment phases in dxasPhasesRegisteredOnCreation, so their projectiles can
                // hit from the moment they are built, off clients.
                case SpellTypes._Magic_Ice_IceSpikes:
                    return new _Spells_IcespikeInstance();
                case SpellTypes._Magic_Ice_IceNova:
                    return new _Spells_IceNovaInstance();
                case SpellTypes._Magic_Ice_FrostyFriend:
                    return new _Spells_FrostyFriendInstance();
                // Two values share the freeze class, which appears in none of the four tables, so
                // any phase it leaves empty gets one unregistered sphere and no layer.
                case SpellTypes._Magic_Ice_FreezeControlInstance:
                case SpellTypes._Special_Ice:
                    return new _Spells_FreezeInstance();
                case SpellTypes._Magic_Fire_Fireball:
                    return new _Spells_FireballInstance();
                case SpellTypes._Magic_Fire_Meteor:
                    return new _Spells_MeteorInstance();
                // The flamethrower class is the one entry in dxasPhasesWithTwoHitboxes with two
                // names, so both its enemy and environment phases end with two spheres.
                case SpellTypes._Magic_Fire_Flamethrower:
                    return new _Spells_FlamethrowerInstance();
                case SpellTypes._Magic_Fire_BurnControlInstance:
                    return new _Spells_BurnInstance();
                case SpellTypes._Magic_Fire_Fireball_PhoenixTrail:
                    return new _Spells_FireballPhoenixTrailInstance();
                // Both burned-ground values make one class, whose enemy phase is registered at
                // creation.
                case SpellTypes._Magic_Fire_MeteorBurningGround:
                case SpellTypes._Spells_MeteorBurnedGround:
                    return new _Spells_MeteorBurnedGround();
                case SpellTypes._Magic_Earth_EarthSpike:
                case SpellTypes._Spells_EarthSpikeInstance:
                    return new _Spells_EarthSpikeInstance();
                // Both plant values reach _Spells_PlantInstance, so they get the full plant
                // animation table in GetSpellInstance and a second sphere on the enemy phase.
                case SpellTypes._Magic_Earth_SummonPlant:
                case SpellTypes._Magic_Earth_Plant:
                    return new _Spells_PlantInstance();
                // The swarm gets a 6-radius movement sphere in GetSpellInstance and a second
                // sphere on its enemy phase from dxasPhasesWithTwoHitboxes.
                case SpellTypes._Magic_Earth_InsectSwarm:
                    return new _Spells_InsectSwarmInstance();
                // The nut and seed shots make a class of their own,
                // _Spells_PlantInstance_SeedShot, not the plant class two cases up.
                case SpellTypes._Magic_Earth_SummonPlant_NutShot:
                case SpellTypes._Magic_Earth_SummonPlant_SeedShot:
                    return new _Spells_PlantInstance_SeedShot();
                // Four values, _TEMP_Cloud among them, all make the cloud class and get its
                // shadow, layers and dismissal animations.
                case SpellTypes._Magic_Wind_SummonCloud:
                case SpellTypes.Cloud:
                case SpellTypes._TEMP_Cloud:
                case SpellTypes._Magic_Wind_WindCloud:
                    return new _Spells_CloudInstance();
                case SpellTypes._Magic_Wind_ChainLightning:
                    return new _Spells_ChainLightningInstance();
                case SpellTypes._Magic_Wind_StaticTouch:
                    return new _Spells_StaticTouchInstance();
                case SpellTypes._Magic_Wind_WindSlice:
                    return new _Spells_WindSliceInstance();
                case SpellTypes._Magic_Wind_StaticTouchProjectile:
                    return new _Spells_StaticTouchDamage();
                // Three heal values share one class; _Magic_Light_Heal is the value IsUtilitySkill
                // and GetRandomUtilitySpell start their range from.
                case SpellTypes._Magic_Light_Heal:
                case SpellTypes._Magic_White_Heal:
                case SpellTypes._Magic_Light_HealRegen:
                    return new _Spells_HealInstance();
                case SpellTypes._Magic_Support_BuffATK:
                case SpellTypes._Utility_BuffATKsBuff:
                    return new _Spells_BuffATKInstance();
                case SpellTypes._Magic_Support_BuffSPD:
                case SpellTypes._Buff_SPD:
                case SpellTypes._Tactics_3_BuffSPD:
                    return new _Spells_BuffSPDInstance();
                case SpellTypes._Magic_Support_BuffDEF:
                case SpellTypes._Buff_DEF:
                case SpellTypes.Bluff_Spells_BuffDEF:
                    return new _Spells_BuffDEFInstance();
                case SpellTypes._Magic_Support_Barrier:
                    return new _Spells_BarrierInstance();
                case SpellTypes._Magic_Support_DeathMark:
                case SpellTypes._Utility_DeathMark:
                case SpellTypes._Spells_SpecialCast_DeathMark:
                    return new _Spells_DeathMarkInstance();
                case SpellTypes._Magic_Support_Stasis:
                case SpellTypes._Utility_Stasis:
                case SpellTypes._Special_StasisBlade:
                case SpellTypes.SPECIAL_GENIE_STASIS:
                    return new _Spells_StasisInstance();
                // _Magic_Support_Taunt is the top of the utility range; the two other taunt values
                // make the same class.
                case SpellTypes._Magic_Support_Taunt:
                case SpellTypes._Buff_Taunt:
                case SpellTypes._GreyMistTaunt:
                    return new _Spells_TauntInstance();
                case SpellTypes._Magic_OneHandProjectile_Basic:
                    return new _Spells_Wand_OneHandBasicInstance();
                case SpellTypes._Magic_TwoHandProjectile_Basic:
                    return new _Spells_Wand_TwoHandBasicInstance();
                case SpellTypes._Skill_TwoHanded_Overhead:
                case SpellTypes._Spells_Overhead:
                    return new _Spells_OverheadInstance();
                case SpellTypes._Skill_TwoHanded_Spin:
                    return new _Spells_SpinInstance();
                case SpellTypes._Skill_TwoHanded_Throw:
                case SpellTypes._Skill_Toss:
                    return new _Spells_ThrowInstance();
                // Three smash values share the class whose enemy phase gets a second sphere. The
                // travel values a few cases down make a separate class that gets an 8-radius
                // movement sphere instead.
                case SpellTypes._Skill_TwoHanded_Smash:
                case SpellTypes._Skill_Smash:
                case SpellTypes._Spells_SmashInstance:
                    return new _Spells_SmashInstance();
                case SpellTypes._Skill_TwoHanded_BerserkMode:
                case SpellTypes._Skill_Berserk:
                    return new _Skills_BerserkInstance();
                case SpellTypes._Skill_TwoHanded_Smash_TravelInstance:
                case SpellTypes._Spells_SmashTravel:
                    return new _Spells_SmashTravelInstance();
                case SpellTypes._Skill_OneHanded_Stinger:
                case SpellTypes._Skill_OneHanded_StingerInstance:
                // ShortSwing makes a stinger here, while _Skill_OneHanded_Shortswing makes the
                // Quick Counter class below.
                case SpellTypes.ShortSwing:
                    return new _Spells_StingerInstance();
                case SpellTypes._Skill_OneHanded_MillionStabs:
                    return new _Skills_StabInstance();
                case SpellTypes._Skill_OneHanded_SpiritSlash:
                case SpellTypes._Skills_SpiritSlash:
                case SpellTypes._Skills_SpiritSlashInstance:
                // _TestSpell2 builds exactly the same spirit slash object as the three values
                // above it.
                case SpellTypes._TestSpell2:
                    return new _Skills_SpiritSlashInstance();
                case SpellTypes._Skill_OneHanded_QuickCounter:
                // Quick Counter and _Skill_OneHanded_Shortswing both make
                // _Spells_ShortswingInstance, whose enemy phase gets the 24 by 24 box.
                case SpellTypes._Skill_OneHanded_Shortswing:
                    return new _Spells_ShortswingInstance();
                case SpellTypes._Skill_OneHanded_ShadowClone:
                case SpellTypes._Skill_ShadowClone:
                    return new _Skills_ShadowCloneInstance();
                case SpellTypes._Skill_OneHanded_StingerPostDamage:
                case SpellTypes._Spells_StingerPostDamage:
                    return new _Spells_StingerPostDamage();
                case SpellTypes._Misc_PotionBuffControl:
                    return new _Spells_PotionBuffInstance();
                case SpellTypes._Misc_SolemShieldBeam:
                case SpellTypes._Spells_SolemShieldBeam:
                case SpellTypes._SolemShield_Beam:
                    return new _Spells_SolemShieldBeam();
                case SpellTypes._Misc_PlayerCacuteProjectile:
                    return new _Spells_PlayerCactusProjectile();
                case SpellTypes._Misc_BonesSummonProjectile:
                case SpellTypes._Spells_BonesSummonProjectile:
                case SpellTypes._GhostShip_BonesSpell:
                    return new _Spells_BonesSummonProjectile();
                case SpellTypes._Misc_BadgeShadowClone:
                    return new _Skills_BadgeShadowCloneInstance();
                case SpellTypes._Misc_BadgeLightningConduit:
                case SpellTypes.BadgeLightning_Conduit:
                    return new _Spells_BadgeLightningConduit();
                case SpellTypes._Misc_BadgeCritDMGOnBasicAttackHit:
                    return new _Spells_BadgeCritDMGOnBasicAttack();
                case SpellTypes._Misc_BadgeASPDOnBasicAttackHit:
                    return new _Spells_BadgeASPDOnBasicAttack();
                // Both values make the fan whose xAttackPhase is registered at creation and given
                // the Enemies layer in GetSpellInstance.
                case SpellTypes._Misc_BadgeSpinningFan:
                case SpellTypes.Badges_SpinningFan:
                    return new _Spells_BadgeSpinningFan();
                case SpellTypes._Misc_BadgeQuickBomb:
                    return new _Spells_BadgeArbitraryBomb();
                case SpellTypes._Misc_BadgeFireTrail:
                    return new _Spells_BadgeFireTrail();
                case SpellTypes._Misc_BadgeCloud:
                    return new _Spells_BadgeCloudInstance();
                // The nova's enemy phase is registered at creation.
                case SpellTypes._Misc_BadgeNova:
                    return new _Spells_BadgeNovaInstance();
                case SpellTypes._Misc_SunShieldSun:
                case SpellTypes._Spell_SunShieldSun:
                    return new _Spells_SunShieldSun();
                case SpellTypes._Ridiculon_ButterflySwarm:
                    return new _Ridiculon_ButterflySwarmInstance();
                case SpellTypes._Ridiculon_SnowCharm:
                    return new _Ridiculon_SnowCharm();
                case SpellTypes._Ridiculon_SpringFlowerCharm:
                    return new _Ridiculon_SpringFlowerCharm();
                case SpellTypes._Ridiculon_GhostThingy:
                    return new _Ridiculon_GhostEffect();
                case SpellTypes._Ridiculon_FaeTrinket:
                    return new _Ridiculon_FaeCharm();
                case SpellTypes._Ridiculon_SpiderTrinket:
                    return new _Ridiculon_SpiderCharm();
                case SpellTypes._Ridiculon_ButterflyPheromones:
                    return new _Ridiculon_ButterflyPheromones();
                case SpellTypes._EnemySkill_JackLantern_Flame:
                    return new _EnemySpells_JackLanternProjectile();
                case SpellTypes._EnemySkill_Halloweed_Root:
                case SpellTypes.EnemySpells_HalloweedRoot:
                case SpellTypes._EnemySpells_HalloweedRoot:
                case SpellTypes._Enemy_Halloweed_Root:
                    return new _EnemySpells_HalloweedRoot();
                case SpellTypes._EnemySkill_BallSpark_HomingSpark:
                case SpellTypes.BallSparkFireball:
                case SpellTypes._EnemySpells_BallSpark:
                    return new _EnemySpells_BallSparkSpark();
                case SpellTypes._EnemySkill_Pumpking_CrowSwarm:
                case SpellTypes._EnemySpells_CrowSwarm:
                    return new _EnemySpells_CrowSwarm();
                case SpellTypes._EnemySkill_Crystal_ShieldProjectile:
                case SpellTypes._EnemySpells_CrystalShieldProjectile:
                    return new _EnemySpells_CrystalShieldProjectile();
                case SpellTypes._EnemySkill_PGTest_GuardableProjectile:
                case SpellTypes._EnemySpells_PGTestGuardableProjectile:
                    return new _EnemySpells_PGTestGuardableProjectile();
                case SpellTypes._EnemySkill_PGTest_RoguelikeGuardableProjectile:
                case SpellTypes.PGTestGuardableProjectileRoguelike:
                    return new _EnemySpells_PGTestGuardableProjectileRoguelike();
                // Seventeen values make the generic straight bullet, _Special_PlayerBasicVulcan
                // among them. Each is registered at creation on its player and environment phases,
                // off clients.
                case SpellTypes._EnemySkill_BulletHellKnockbackBullet:
                case SpellTypes._EnemySkill_PhasemanRedBullet:
                case SpellTypes._EnemySkill_SteamPipeSteam:
                case SpellTypes._EnemySkill_SmallWaterProjectile:
                case SpellTypes.CannonShotNeutral:
                case SpellTypes.Phaseman_GenericBullet:
                case SpellTypes.Skeleton_SplittingBubbleRing:
                case SpellTypes._EnemySkill_ZhamlaTaiMing_LinearBullet:
                case SpellTypes._EnemySkill_ZhamlaTaiMing_LinearBullet_StopDown:
                case SpellTypes._EnemySpells_GenericBullet:
                case SpellTypes._EnemySpells_GenericStraightBullet:
                case SpellTypes._EnemySpells_MonkBoss_GenericStraightBullet:
                case SpellTypes._EnemySpells_RedSquare:
                case SpellTypes._EnemySpells_StraightBullet:
                case SpellTypes._Enemy_GenericStraightBullet:
                case SpellTypes._Special_PlayerBasicVulcan:
                case SpellTypes._GhostShipEye_BlueShotA:
                    return new _EnemySpells_GenericStraightBullet();
                case SpellTypes._EnemySkill_BulletSpawningOtherBullets:
                case SpellTypes._GhostShipEye_BlueShotB:
                    return new _EnemySpells_StraightBulletWithCardinalDirectionShots();
                case SpellTypes._EnemySkill_PhasemanSpecial:
                case SpellTypes.Phaseman_SpecialBullet:
                case SpellTypes._EnemySpells_PhasemanSpecialProjectile:
                    return new _EnemySpells_PhasemanSpecialProjectile();
                case SpellTypes._EnemySkill_PhasemanMegaBullet:
                case SpellTypes.Phaseman_Megabullet:
                case SpellTypes._EnemySkill_Elmevo_MegaBullet:
                case SpellTypes._EnemySpell_ZhamlaMegabullet:
                case SpellTypes._EnemySpells_PhasemanMegaBullet:
                case SpellTypes._EnemySpells_PhasemanMegabullet:
                case SpellTypes._Enemy_Pheasant_BigShotMegabullet:
                    return new _EnemySpells_PhasemanMegabullet();
                case SpellTypes._EnemySkill_GundamRocket:
                case SpellTypes.EnemyBoss_GundamRocket:
                case SpellTypes._EnemySpells_Gund4mRocket:
                case SpellTypes._EnemySpells_Rocket:
                    return new _EnemySpells_Rocket();
                // Fourteen values make the circular explosion, _EnemySkill_OrbitBullet_Fat among
                // them. Each starts with Players and DynamicEnvironment on its player phase from
                // GetSpellInstance.
                case SpellTypes._EnemySkill_ArbitraryCircularDamage:
                case SpellTypes._EnemySkill_OrbitBullet_Fat:
                case SpellTypes.GiantWormBossGroundExplosion:
                case SpellTypes.TME_SlashForward:
                case SpellTypes._Attack_WarCryExplosion:
                case SpellTypes._EnemySkill_ArbitraryCircularExplosion:
                case SpellTypes._EnemySkill_ArbitraryCircularExplosionTemplate:
                case SpellTypes._EnemySkill_ArbitraryCircularExplosion_100RadiusImpact:
                case SpellTypes._EnemySkill_Dad_DyingWinter:
                case SpellTypes._EnemySpell_ArbitraryCircularExplosion:
                case SpellTypes._EnemySpells_ArbitraryCircularExplosion:
                case SpellTypes._EnemySpells_HiveEvolved_VineSlamHole:
                case SpellTypes._Monsters_ForestGoddess_Roar:
                case SpellTypes._EnemySpellBlank_Make_Circular_AoE:
                    return new _EnemySpells_ArbitraryCircularExplosion();
                // Six values make the generic orbit bullet, registered at creation on its player
                // and environment phases.
                case SpellTypes._EnemySkill_OrbitBullet:
                case SpellTypes.EnemyBoss_GundamBulletA:
                case SpellTypes._EnemySkill_GoblinBlueBomb:
                case SpellTypes._EnemySkill_ZhamlaTaiming_GenericOrbitBullet:
                case SpellTypes._EnemySpells_GenericOrbitBullet:
                case SpellTypes._EnemySpells_GenericOrbit:
                    return new _EnemySpells_GenericOrbitBullet();
                case SpellTypes._EnemySkill_DelayedHomingBullet:
                case SpellTypes.EnemyBoss_GundamBulletC:
                case SpellTypes._EnemySkill_Elmevo_DelayedHomingBullet:
                case SpellTypes._EnemySkill_MageDelayBullet:
                case SpellTypes._EnemySpells_DelayedHomingBullet:
                    return new _EnemySpells_DelayedHomingBullet();
                case SpellTypes._EnemySkill_GundamMegaBullet:
                case SpellTypes.EnemyBoss_GundamBulletD:
                case SpellTypes._EnemySkill_GundamMegabullet:
                case SpellTypes._EnemySpells_GundamMegabullet:
                    return new _EnemySpells_GundamMegabullet();
                case SpellTypes._EnemySkill_GundamMegaBullet_SpawnsHoming:
                case SpellTypes._EnemySkill_GundamMegabullet_SpawnsHoming:
                case SpellTypes._EnemySpell_ZhamlaMegabullet_SpawnsHoming:
                    return new _EnemySpells_GundamMegabullet_SpawnsHoming();
                case SpellTypes._EnemySkill_ScoundrelSnowBall_Small:
                case SpellTypes.Enemy_ProjectileSmallSnowBall:
                case SpellTypes._EnemySpells_SmallSnowBall:
                    return new _EnemySpells_SmallSnowBall();
                case SpellTypes._EnemySkill_ScoundrelSnowBall_Big:
                case SpellTypes.SPELL_BIG_SNOWBALL:
                case SpellTypes.Enemy_ProjectileBigSnowBall:
                case SpellTypes._EnemySpells_BigSnowBall:
                    return new _EnemySpells_BigSnowBall();
                case SpellTypes._EnemySkill_Tornado:
                case SpellTypes._EnemySpell_Tornado:
                case SpellTypes._EnemySpells_Tornado:
                    return new _EnemySpells_Tornado();
                case SpellTypes._EnemySkill_SummerElder_Root:
                case SpellTypes.SummerElderRoot:
                    return new _EnemySpells_SummerElderRoot();
                // Eleven values make the linear shockwave, _EnemySkill_AutumnMageProjectile among
                // them, all registered at creation on their player and environment phases.
                case SpellTypes._EnemySkill_LinearShockwave:
                case SpellTypes._EnemySkill_AutumnMageProjectile:
                case SpellTypes.EnemyLinearShockwave:
                case SpellTypes.Enemy_LinearShockWave:
                case SpellTypes.LinearShockwave:
                case SpellTypes._EnemySkill_PrimordialIkar_ExpandingShockwave:
                case SpellTypes._EnemySkill_ZhamlaTaiMing_LinearShockwave:
                case SpellTypes._EnemySkill_Zhamla_GigaEarthSpike_LinearShockwave:
                case SpellTypes._EnemySpell_LinearShockwave:
                case SpellTypes._EnemySpell_MimicLinearShockwave:
                case SpellTypes._EnemySpells_LinearShockwave:
                    return new _EnemySpells_LinearShockwave();
                case SpellTypes._EnemySkill_SpinningShieldThing:
                    return new _EnemySpells_SpinningShieldThings();
                case SpellTypes._EnemySkill_WinterMageProjectile:
                case SpellTypes._EnemySkill_SummerMageProjectile:
                case SpellTypes._EnemySkill_SeasonMage_Projectile:
                case SpellTypes._EnemySpell_SeasonMageProjectile:
                    return new _EnemySpells_SeasonMageProjectile();
                // The hydra fire's xAttackPhase gets the Players layer through
                // dxasPhasesHittingPlayers.
                case SpellTypes._EnemySkill_SummerHydraFire:
                case SpellTypes._EnemySpells_SummerHydraFire:
                case SpellTypes._EnemySpells_SummerHydraFireProjectile:
                    return new _EnemySpells_SummerHydraFire();
                case SpellTypes._EnemySkill_WinterHydraFrost:
                case SpellTypes._EnemySpells_WinterHydraBreath:
                case SpellTypes._EnemySpells_WinterHydraFrostBreath:
                    return new _EnemySpells_WinterHydraBreath();
                // Six values make the homing shot, and every one of them gets the same five spores
                // on a ring of radius 8 in GetSpellInstance.
                case SpellTypes._EnemySkill_AutumnHydraShot:
                case SpellTypes._EnemySkill_AutumnHydraShot_Poison:
                case SpellTypes._EnemySkill_AutumnHydraShot_Slowing:
                case SpellTypes._EnemySkill_AutumnHydraShot_InstaBlind:
                case SpellTypes._EnemySpells_AutumnHydraHomingShot:
                case SpellTypes._EnemySpells_AutumnHydraLofLeafProjectile:
                    return new _EnemySpells_AutumnHydraHomingShot();
                case SpellTypes._EnemySkill_WinterElder_IceSpike:
                case SpellTypes.WinterBoss_IceSpike:
                case SpellTypes._AE_Winter_ElderIceBlast:
                case SpellTypes._EnemySkill_Winter_Elder_IceSpikes:
                    return new _EnemySpells_WinterElderIceSpike();
                case SpellTypes._EnemySkill_WinterElder_Tremor:
                case SpellTypes.WinterBoss_IceTremor:
                case SpellTypes._WinterElderIceTremor:
                    return new _EnemySpells_WinterElderIceTremor();
                case SpellTypes._EnemySkill_WinterElder_Wind:
                case SpellTypes.WinterBoss_IceWind:
                case SpellTypes._EnemySpell_WinterElderIceWind:
                case SpellTypes._EnemySpells_WinterElderBossIceWind:
                    return new _EnemySpells_WinterElderIceWind();
                // Fifteen values make the gas cloud, whose player phase is registered at creation
                // and then given the Players layer by its branch in GetSpellInstance.
                case SpellTypes._EnemySkill_GasCloud_Blind:
                case SpellTypes._EnemySkill_GasCloud_Burn:
                case SpellTypes._EnemySkill_GasCloud_Poison:
                case SpellTypes._EnemySkill_GasCloud_Acid:
                case SpellTypes.AutumnHydra_BlindCloud:
                case SpellTypes.AutumnHydra_PoisonCloud:
                case SpellTypes.Enemy_GasCloud:
                case SpellTypes.GasCloud:
                case SpellTypes.IndieLC_Puzzle_MaskFlesh_Flame:
                case SpellTypes._EnemySkill_GasCloud:
                case SpellTypes._EnemySkill_GasCloudA_NoAnim:
                case SpellTypes._EnemySpell_GasCloud:
                case SpellTypes._EnemySpells_MeteorShower_GasCloud:
                case SpellTypes._Enemy_Cloud:
                case SpellTypes._Enemy_GasCloud:
                    return new _EnemySpells_GasCloud();
                case SpellTypes._EnemySkill_QueenBee_Stinger:
                case SpellTypes.QueenBeeStinger:
                    return new _EnemySpells_QueenBeeStinger();
                case SpellTypes._EnemySkill_TeddyFreddy_Throw:
                    return new TeddyFreddyWeaponThrow();
                case SpellTypes._EnemySkill_BossFlower_StraightShotSeed:
                case SpellTypes._EnemySkill_StraightBullet:
                    return new _EnemySpells_SeedBullet();
                case SpellTypes._EnemySkill_AcidControlInstance:
                    return new _Spells_AcidInstance();
                case SpellTypes._EnemySkill_TempleGuardian_MainOrbitFan:
                    return new _EnemySpells_OrbitFans();
                case SpellTypes._EnemySkill_TempleGuardian_SideFan:
                case SpellTypes._EnemySkill_Elmevo_SpawningSideFan:
                case SpellTypes._EnemySkill_SidePassingFans:
                    return new _EnemySpells_SideFans();
                case SpellTypes._EnemySkill_TempleGuardian_LightspeedFan:
                    return new _EnemySpells_LightSpeedFans();
                case SpellTypes._EnemySkill_TempleGuardian_HomingFan:
                    return new _EnemySpells_HomingFans();
                case SpellTypes._EnemySkill_TempleGuardian_BendingFan:
                case SpellTypes._EnemySkill_Elmevo_SpawningOmoriFan:
                    return new _EnemySpells_BendingSideFans();
                // Three values make the spore vine, whose landing animation 4 is built in
                // GetSpellInstance.
                case SpellTypes._EnemySkill_MossClumpSporeAndVine:
                case SpellTypes._EnemySkill_MossClumpSporeVine:
                case SpellTypes._MossClumpSporeVine:
                    return new _EnemySpells_MossClumpSporeVine();
                // The recolored worm makes the same class, so it gets the same six-animation
                // table.
                case SpellTypes._EnemySkill_GiantWormOstkrok:
                case SpellTypes._EnemySkill_GiantWormOstkrok_Recolor:
                    return new _EnemySpells_GiantWormOstkrok();
                case SpellTypes._EnemySkill_GiantWormTail:
                case SpellTypes._EnemySkill_GiantWormTail_Recolor:
                    return new _EnemySpells_GiantWormTail();
                case SpellTypes._EnemySkill_Statue_CrackAndExplode:
                case SpellTypes._EnemySpells_CrackAndExplode:
                    return new _EnemySpells_CrackAndExplode();
                case SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorRain:
                case SpellTypes._Boss_Zhamla_Spells_MeteorRain:
                    return new _EnemySpells_ZhamlaMeteorRainController();
                case SpellTypes._EnemySkill_ZhamlaTaiMing_Meteor:
                case SpellTypes._EnemySpells_ZhamlaMeteor:
                case SpellTypes._EnemySpells_ZhamlaMeteorInstance:
                    return new _EnemySpells_ZhamlaMeteorInstance();
                case SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorBurnedGround:
                    return new _EnemySpells_ZhamlaMeteorBurnedGround();
                case SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt:
                case SpellTypes._Boss_Zhamla_Spells_Fistbolt:
                    return new _EnemySpells_ZhamlaDelayedLightningBolt();
                case SpellTypes._EnemySkill_ZhamlaTaiMing_SwordThrow:
                    return new _EnemySpells_ZhamlaSwordThrow();
                // Both coin values get the coin's shadow and the Players layer on its player
                // phase.
                case SpellTypes._EnemySkill_Mimic_Coin_Regular:
                case SpellTypes._EnemySpell_MimicCoin:
                    return new _EnemySpells_MimicCoin();
                // Eight values make the fire spit, _EnemySkill_CacuteProjectile among them;
                // _EnemySpells_CacuteProjectile a few cases down makes the cacute projectile class
                // instead.
                case SpellTypes._EnemySkill_Mimic_FireSpit:
                case SpellTypes._EnemySkill_CacuteProjectile:
                case SpellTypes.EnemySpells_MimicFireSpit:
                case SpellTypes.GhostShip_OilLampMolotovSpit:
                case SpellTypes._EnemySkill_MimicFireSpit:
                case SpellTypes._EnemySpell_MimicFireSpit:
                case SpellTypes._EnemySpell_MimicSpitFire:
                case SpellTypes._EnemySpells_MimicFireSpit:
                    return new _EnemySpells_MimicFireSpit();
                case SpellTypes._EnemySkill_Echo_CurseOfTheBlade:
                    return new _EnemySpells_SummonedEcho();
                case SpellTypes._EnemySpells_CacuteProjectile:
                    return new _EnemySpells_CacuteProjectile();
                case SpellTypes._EnemySkill_BirdSwarm:
                case SpellTypes._EnemySpells_BirdSwarm:
                    return new _EnemySpells_BirdSwarm();
                case SpellTypes._EnemySkill_HomingTwilightSpark:
                    return new _EnemySpells_HomingTwilightSpark();
                case SpellTypes._EnemySkill_DashingTwilightMask:
                    return new _EnemySpells_DashingTwilightMask();
                // The one value reaching the shadow dash, which gets the box hitbox and the
                // thirteen dash animations.
                case SpellTypes._EnemySkill_MarinoShadowDash:
                    return new _EnemySpells_MarinoShadowDash();
                case SpellTypes._EnemySkill_TwilightDeathSkull:
                case SpellTypes.TwilightGhostSkull:
                case SpellTypes._EnemySpells_TwilightGhostSkull:
                    return new _EnemySpells_TwilightGhostSkull();
                case SpellTypes._EnemySkill_TwilightMiniSkull:
                    return new _EnemySpells_MiniGhostSkull();
                // Both values make the drop, with its single rebuilt animation 0.
                case SpellTypes._EnemySkill_HauntieEctoplasmDrop:
                case SpellTypes.Slime_Hauntie:
                    return new _EnemySpells_HauntieEctoplasmDrop();
                case SpellTypes._EnemySkill_EliteProjectile:
                case SpellTypes.EliteProjectile:
                    return new _EnemySpells_EliteProjectile();
                case SpellTypes._EnemySkill_CaptainBonesSword:
                    return new _EnemySpells_CaptainBonesSword();
                case SpellTypes._EnemySkill_KitchenBullet_Knife:
                    return new _EnemySpells_KitchenSpellKnife();
                case SpellTypes._EnemySkill_KitchenBullet_ExplodingPlate:
                    return new _EnemySpells_ExplodingPlate();
                case SpellTypes._EnemySkill_KitchenBullet_HomingThing:
                    return new _EnemySpells_KitchenHomingCup();
                case SpellTypes._EnemySkill_DalbedexSmashBall:
                case SpellTypes._EnemySpells_DalbedexSmashBall:
                    return new _EnemySpells_DalbedexSmashBall();
                case SpellTypes._EnemySkill_DalbedexWeaponThrow_Straight:
                    return new DalbedexWeaponThrow_Straight();
                case SpellTypes._EnemySkill_DalbedexWeaponThrow_Path:
                    return new DalbedexWeaponThrow_Path();
                // Both troll spore values reach the class whose burst animation 104 is built in
                // GetSpellInstance, alongside the replicating thorn spore below.
                case SpellTypes._EnemySkill_TrollMushroomSpawningSpore:
                case SpellTypes._EnemySkill_TrollMushroomSpawningSpore_Red:
                    return new _EnemySpells_MushroomSpawnSpore();
                case SpellTypes._EnemySkill_ReplicatingThornSpawningSpore:
                case SpellTypes._EnemySpell_BossGrowRandomThorn:
                    return new _EnemySpells_ReplicatingThornSpore();
                case SpellTypes._EnemySkill_BishopWeaponThrow_Straight:
                    return new BishopWeaponThrow_Straight();
                case SpellTypes._EnemySkill_BishopJavelinToss:
                    return new BishopJavelinToss();
                case SpellTypes._EnemySkill_Elmevo_ReboundWeaponThrow:
                    return new _EnemySpells_ElmevoReboundWeaponThrow();
                case SpellTypes._EnemySkill_Dad_Fireball:
                    return new _EnemySpells_DadFireball();
                case SpellTypes._EnemySkill_Dad_Lightning:
                    return new _EnemySpells_DadLightning();
                case SpellTypes._Boss_ZhamlaClone_CloneDash:
                    return new _EnemySpells_ZhamlaCloneDash();
                case SpellTypes._EnemySkill_Zhamla_FireBloom:
                    return new _EnemySpells_ZhamlaFireBloom();
                case SpellTypes._EnemySkill_Zhamla_FrostySlam_Weapon:
                case SpellTypes._EnemySpell_ZhamlaFrostySummon:
                    return new _EnemySpells_ZhamlaFrostySlam();
                // The only value reaching the inferno wind: its player phase gets Players and its
                // static phase StaticEnvironment, both registered at creation.
                case SpellTypes._EnemySkill_Zhamla_InfernoWind:
                    return new _EnemySpells_ZhamlaInfernoWind();
                case SpellTypes._EnemySkill_Zhamla_ShadowHealthPotionBreak:
                    return new _EnemySpells_ZhamlaCloneHealthPotSmash();
                case SpellTypes._EnemySkill_Zhamla_GigaEarthSpike_FlyingRock:
                    return new _EnemySpells_GenericObjectFlyingInArc();
                case SpellTypes._EnemySpell_GigaEarthSpike:
                    return new _EnemySpells_GigaEarthSpike();
                // The Zhamla cloud's xAttackPhase_ContinuousBeam gets the Players layer through
                // dxasPhasesHittingPlayers.
                case SpellTypes._EnemySpell_Zhamla_Cloud:
                    return new _EnemySpells_ZhamlaCloud();
                case SpellTypes._EnemySkill_ZhamlaFinal_VineSlam:
                case SpellTypes._EnemySpells_GiantVineSlam:
                    return new _EnemySpells_GiantVineSlam();
                // Any value not listed above, talents and hidden penalties included, gets a plain
                // ISpellInstance. GetSpellInstance still gives it placeholder animations and fills
                // any empty public phases it declares.
                default:
                    return new ISpellInstance();
            }
        }
    }
}
