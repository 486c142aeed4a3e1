/*
 * Maps each pair of hit-effect event and modifier to an Entry that names a sorted animated effect,
 * its flag set and a direction. Init fills the static two-level dictionary: one outer key per
 * event and one inner key per modifier, with only Default entries registered. GetEntry reads that
 * table. It returns null for events that have no row and falls back to the Default modifier when
 * the requested one is absent. Init has to run before GetEntry, because against an empty table
 * every lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public class HitEffectMap
    {
        /// <summary>
        /// Each value is a fixed number in a ushort. None and SoundOnly get no row in Init, so
        /// GetEntry returns null for them.
        /// </summary>
        public enum HitEffectEvent : ushort
        {
            None = 0x00,

            //1-Handed Weapons
            OneHandedLeft = 0x01,
            OneHandedRight = 0x02,

            //Spear
            StingerUp = 0x03,
            StingerRight = 0x04,
            StingerDown = 0x05,
            StingerLeft = 0x06,

            //Lance
            MillionStabUp= 0x07,
            MillionStabRight = 0x08,
            MillionStabDown = 0x09,
            MillionStabLeft = 0x0A,

            //2-Handed Weapons
            TwoHandedLeft = 0x0B,
            TwoHandedRight = 0x0C, 

            //2-Handed Weapons - Overheads and Smashes
            OverHead = 0x0D,
            Smash = 0x0E,
            SmashLv3 = 0x0F,
            SmashLv4 = 0x10,

            //Effect that is just used to play a sound
            SoundOnly = 0x11,
        }

        /// <summary>
        /// Only Default has entries after Init, so asking for Fire or Ballong resolves to the
        /// Default entry of the same event.
        /// </summary>
        public enum Modifier : byte
        {
            Default,
            Fire,
            Ballong,
        }

        /// <summary>
        /// Holds the effect to play, its flags and its direction. GetEntry returns the instance
        /// stored in the table, so changing its fields changes what later lookups return.
        /// </summary>
        public class Entry
        {
            public enum Direction
            {
                Abstract = 0,
                Straight = 1,
                Left = 2,
                Right = 3,
            }

            /// <summary>
            /// Bit values combine with |; for example, Follow | RotateTowards gives 3. Stinger
            /// entries use Follow alone and MillionStab entries use None.
            /// </summary>
            [Flags]
            public enum SpecialFlags
            {
                None = 0,
                Follow = 1,
                RotateTowards = 1<<1,
                RotateRandomly = 1<<2,
            }

            public SortedAnimated.SortedAnimatedEffects enEffect;
            public Entry.SpecialFlags enSpecialFlags;
            public Entry.Direction enDirection;

            public Entry(SortedAnimated.SortedAnimatedEffects enEffect, Entry.SpecialFlags enSpecialFlags, Entry.Direction enDirection)
            {
                this.enEffect = enEffect;
                this.enSpecialFlags = enSpecialFlags;
                this.enDirection = enDirection;
            }

            /// <summary>
            /// Leaves enDirection at the enum's zero value, Direction.Abstract. Init uses this
            /// overload for the OverHead and Smash entries.
            /// </summary>
            public Entry(SortedAnimated.SortedAnimatedEffects enEffect, Entry.SpecialFlags enSpecialFlags)
            {
                this.enEffect = enEffect;
                this.enSpecialFlags = enSpecialFlags;
            }

        }

        /// <summary>
        /// The outer key is the event and the inner key the modifier. An event's inner dictionary
        /// must be added here before entries can be put into it, which is why Init's first block
        /// adds them all.
        /// </summary>
        public static Dictionary<HitEffectEvent, Dictionary<Modifier, Entry>> SuperDictionaryOfDeath = new Dictionary<HitEffectEvent, Dictionary<Modifier, Entry>>();

        /// <summary>
        /// Must run only once, because Dictionary.Add throws ArgumentException on a duplicate key,
        /// so a second call fails on the first event. It registers sixteen events, each with
        /// exactly one Default entry.
        /// </summary>
        public static void Init()
        {
            //Initialize all HitEffectEvents from within the map
            SuperDictionaryOfDeath.Add(HitEffectEvent.OneHandedLeft, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.OneHandedRight, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.TwoHandedLeft, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.TwoHandedRight, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.OverHead, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.Smash, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.SmashLv3, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.SmashLv4, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.StingerUp, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.StingerRight, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.StingerDown, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.StingerLeft, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.MillionStabUp, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.MillionStabRight, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.MillionStabDown, new Dictionary<Modifier, Entry>());
            SuperDictionaryOfDeath.Add(HitEffectEvent.MillionStabLeft, new Dictionary<Modifier, Entry>());

            //Effect assignment for all events
            SuperDictionaryOfDeath[HitEffectEvent.OneHandedLeft].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Sword01_Left, Entry.SpecialFlags.Follow | Entry.SpecialFlags.RotateTowards, Entry.Direction.Left));
            // One-handed and two-handed swings pair each side with the matching Direction and
            // combine Follow with RotateTowards.
            SuperDictionaryOfDeath[HitEffectEvent.OneHandedRight].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Sword01_Right, Entry.SpecialFlags.Follow | Entry.SpecialFlags.RotateTowards, Entry.Direction.Right));

            SuperDictionaryOfDeath[HitEffectEvent.TwoHandedLeft].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_2HSword01_Left, Entry.SpecialFlags.Follow | Entry.SpecialFlags.RotateTowards, Entry.Direction.Left));
            SuperDictionaryOfDeath[HitEffectEvent.TwoHandedRight].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_2HSword01_Right, Entry.SpecialFlags.Follow | Entry.SpecialFlags.RotateTowards, Entry.Direction.Right));

            // Overhead and smash effects take no flags and no direction argument, so they end up
            // with Direction.Abstract.
            SuperDictionaryOfDeath[HitEffectEvent.OverHead].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_OverheadSmash3, Entry.SpecialFlags.None));
            SuperDictionaryOfDeath[HitEffectEvent.Smash].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHit01, Entry.SpecialFlags.None));
            SuperDictionaryOfDeath[HitEffectEvent.SmashLv3].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitL3, Entry.SpecialFlags.None));
            SuperDictionaryOfDeath[HitEffectEvent.SmashLv4].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitL4, Entry.SpecialFlags.None));

            // The facing of each stinger hit is carried by the effect chosen per event, while
            // Direction stays Straight for all four.
            SuperDictionaryOfDeath[HitEffectEvent.StingerUp].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Stinger_Up, Entry.SpecialFlags.Follow, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.StingerRight].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Stinger_Right, Entry.SpecialFlags.Follow, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.StingerDown].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Stinger_Down, Entry.SpecialFlags.Follow, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.StingerLeft].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_Stinger_Left, Entry.SpecialFlags.Follow, Entry.Direction.Straight));

            // Same layout as the Stinger rows, but with no special flags.
            SuperDictionaryOfDeath[HitEffectEvent.MillionStabUp].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Up, Entry.SpecialFlags.None, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.MillionStabRight].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Right, Entry.SpecialFlags.None, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.MillionStabDown].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Down, Entry.SpecialFlags.None, Entry.Direction.Straight));
            SuperDictionaryOfDeath[HitEffectEvent.MillionStabLeft].Add(Modifier.Default, new Entry(SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Left, Entry.SpecialFlags.None, Entry.Direction.Straight));
        }

        /// <summary>
        /// Returns null when the event has no row, for example SoundOnly or any call made before
        /// Init. If the event exists but lacks the modifier, as with (StingerUp, Fire), it returns
        /// the Default entry: _HitEffect_Stinger_Up with Follow and Straight. The fallback indexes
        /// Default directly, so an event row without a Default entry would throw
        /// KeyNotFoundException.
        /// </summary>
        public static Entry GetEntry(HitEffectEvent enEvent, Modifier enModifier)
        {
            if (!SuperDictionaryOfDeath.ContainsKey(enEvent))
                return null;

            //for functionality purposes if the modifier is missing use the default one
            if (!SuperDictionaryOfDeath[enEvent].ContainsKey(enModifier))
                return SuperDictionaryOfDeath[enEvent][Modifier.Default];

            // Reached only when the requested modifier is present, so this indexer cannot throw.
            return SuperDictionaryOfDeath[enEvent][enModifier];
        }

    }
}
