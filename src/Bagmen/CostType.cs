/*
 * Names the resources a cost may be charged in: gold, two kinds of essence, current or maximum HP,
 * maximum EP, and luck.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;
using Watchers;
using RogueLightning;
using CAS = SoG.CAS;

namespace Bagmen
{
    public enum CostType
    {
        Gold,
        MaxHP,
        MaxEP,
        Essence,
        GoldenEssence,
        HP,
        LuckPercentage,
    }
}
