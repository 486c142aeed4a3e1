/*
 * Collects stateless helper routines that the rest of the game calls directly: vector and angle
 * math, direction conversion, collision tests, easing curves, bit masks, random picks and
 * shuffles, text wrapping and formatting, and lookups of help-bar icons. The only state the
 * methods share is the class constants and the static fields of other classes they read,
 * CAS.RandomInVisual and the InGameMenu textures, so those lookups return whatever those fields
 * hold at the time of the call. Direction helpers keep the screen convention that Y grows
 * downward, so a positive angle turns clockwise on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// Static helpers for vectors, directions, bit masks, randomness, text and timing.
    /// Animation directions are 0 = Up, 1 = Right, 2 = Down, 3 = Left; screen Y grows downwards.
    /// </summary>
    public static class Utility
    {
        public delegate void BaseFunction();

        /// <summary>
        /// Computed in double precision and then cast to float; TWO_P_F holds the same value, and
        /// fHalfPI holds the same value as HALF_P_F.
        /// </summary>
        public const float TWOPI = (float)(Math.PI * 2);
        public const float TWO_P_F = (float)(Math.PI * 2);
        public const float HALF_P_F = (float)(Math.PI / 2);
        public const float fHalfPI = (float)(Math.PI / 2);
        public const float fPIOverFour = (float)(Math.PI / 4);

        public enum AnimationDirection
        {
            Up,
            Right,
            Down,
            Left,
        }

        /// <summary>
        /// Same 0 to 3 order as AnimationDirection, so casting a value from one enum to the other
        /// keeps the direction.
        /// </summary>
        public enum Dir
        {
            N,
            E,
            S,
            W,
        }

        /// <summary>
        /// Flag values combine, so 3 asks for both the underscore and the mouse-button conversions.
        /// </summary>
        [Flags]
        public enum String_ConvertFromKeyEnum_Settings
        {
            None = 0,
            UnderscoreAsSpace = 1,
            MouseButtonAsMouseX = 2,
        }

        /// <summary>An int that can be changed in place while it sits in a collection.</summary>
        public class CInt
        {
            /// <summary>
            /// Because CInt is a reference type, changing this field is seen through every list or
            /// dictionary entry that holds the same instance.
            /// </summary>
            public int value;

            public CInt(int i)
            {
                value = i;
            }
        }

        /// <summary>Named variables of any type, kept by behaviours between updates.</summary>
        public class VariableHolder : Dictionary<string, object>
        {
            public bool TryGet<T>(string sKey, out T xValue)
            {
                object xStored;
                // A stored null fails the 'is T' test, and a boxed int does not match T = long, so
                // both cases return false with default(T) instead of throwing.
                if (TryGetValue(sKey, out xStored) && xStored is T)
                {
                    xValue = (T)xStored;
                    return true;
                }
                xValue = default(T);
                return false;
            }

            public bool hasVariable(string sKey)
            {
                return ContainsKey(sKey);
            }
        }

        /// <summary>
        /// Extension member block for float, so a call reads like 2.7f.IntegerPart, which gives 2,
        /// while -2.7f gives -2 and not -3.
        /// </summary>
        extension(float f)
        {
            /// <summary>The whole-number part, cut toward zero.</summary>
            public int IntegerPart => (int)f;
        }

        #region Vectors and points

        public static Vector2 Normalize(Vector2 v2)
        {
            // Vector2.Normalize divides by the length, so a zero vector would come back with NaN
            // components; returning zero avoids this.
            if (v2 == Vector2.Zero)
                return Vector2.Zero;
            return Vector2.Normalize(v2);
        }

        public static Vector2 Vector2_ToInts(this Vector2 v2)
        {
            // The cast truncates toward zero, so (-1.5, 2.7) becomes (-1, 2) and not (-2, 2).
            return new Vector2((int)v2.X, (int)v2.Y);
        }

        public static Vector2 PointToVector2(Point p)
        {
            return new Vector2(p.X, p.Y);
        }

        public static Vector2 PointToVector2(this Texture2D tx)
        {
            // Uses the centre of the texture bounds, so a 64 by 32 texture gives (32, 16).
            return PointToVector2(tx.Bounds.Center);
        }

        public static Vector2 PointToVector2(this DerivedTexture tx)
        {
            return PointToVector2((Texture2D)tx);
        }

        public static Point Vector2ToPoint(this Vector2 v2)
        {
            return new Point((int)v2.X, (int)v2.Y);
        }

        public static float Vector2ManhattanLength(Vector2 v2)
        {
            return Math.Abs(v2.X) + Math.Abs(v2.Y);
        }

        public static Vector2 DirectionBetweenVectors(Vector2 v2From, Vector2 v2To)
        {
            // Equal points give a zero vector instead of NaN, because this calls the guarded
            // Normalize above.
            return Normalize(v2To - v2From);
        }

        public static Vector2 RadiansToVector2(float fRadians)
        {
            return new Vector2((float)Math.Cos(fRadians), (float)Math.Sin(fRadians));
        }

        /// <summary>Angle with Y pointing up (counter-clockwise on screen).</summary>
        public static float Vector2ToRadians(Vector2 v2)
        {
            return (float)Math.Atan2(-v2.Y, v2.X);
        }

        /// <summary>Angle with Y pointing down, the inverse of RadiansToVector2.</summary>
        public static float Vector2ToRadiansReverse(Vector2 v2)
        {
            return (float)Math.Atan2(v2.Y, v2.X);
        }

        public static Vector2 RotateDirectionVector(Vector2 v2, float fRadians)
        {
            float fCos = (float)Math.Cos(fRadians);
            float fSin = (float)Math.Sin(fRadians);
            // Standard 2D rotation matrix; because screen Y points down, rotating (1, 0) by π/2
            // gives (0, 1), which faces down on screen, so a positive angle turns clockwise.
            return new Vector2(v2.X * fCos - v2.Y * fSin, v2.X * fSin + v2.Y * fCos);
        }

        public static Vector2 RotateVector2AroundPoint(Vector2 v2Center, Vector2 v2Point, float fRadians)
        {
            return v2Center + RotateDirectionVector(v2Point - v2Center, fRadians);
        }

        public static Vector2 AnimationDirectionToVector2(int iDirection)
        {
            switch (iDirection)
            {
                case 0: return new Vector2(0, -1);
                case 1: return new Vector2(1, 0);
                case 2: return new Vector2(0, 1);
                case 3: return new Vector2(-1, 0);
            }
            // Any value outside 0 to 3 falls through to a zero vector instead of throwing.
            return Vector2.Zero;
        }

        public static byte ConvertV2DirectionToClosestAnimationDirection(Vector2 v2)
        {
            // Ties with equal |X| and |Y| go to the vertical branch, so (3, -3) gives 0 (Up) and a
            // zero vector gives 2 (Down).
            if (Math.Abs(v2.X) > Math.Abs(v2.Y))
                return (byte)(v2.X > 0 ? 1 : 3);
            return (byte)(v2.Y < 0 ? 0 : 2);
        }

        /// <summary>
        /// The move that puts v2From on the nearest horizontal or vertical line through v2To;
        /// fError is its length.
        /// </summary>
        public static Vector2 FindClosestStraightLine(Vector2 v2From, Vector2 v2To, out float fError)
        {
            Vector2 v2Diff = v2To - v2From;
            // From (0,0) to (2,5), X differs less, so the result is (2,0) with fError 2, which
            // puts From on the vertical line x = 2 through To; a tie moves along Y.
            if (Math.Abs(v2Diff.X) < Math.Abs(v2Diff.Y))
            {
                fError = Math.Abs(v2Diff.X);
                return new Vector2(v2Diff.X, 0);
            }
            fError = Math.Abs(v2Diff.Y);
            return new Vector2(0, v2Diff.Y);
        }

        public static Vector2 FindClosestStraightLine(Vector2 v2From, Vector2 v2To)
        {
            float fError;
            return FindClosestStraightLine(v2From, v2To, out fError);
        }

        public static float DistanceFromPointToLineSegment(Vector2 v2Point, Vector2 v2A, Vector2 v2B)
        {
            Vector2 v2Line = v2B - v2A;
            float fLengthSq = v2Line.LengthSquared();
            // A segment of zero length has no direction to project on, so the distance to its
            // single point is used.
            if (fLengthSq == 0)
                return Vector2.Distance(v2Point, v2A);
            // t is the projection of the point onto the line, clamped to the segment; for A(0,0),
            // B(10,0) and P(15,5), t = 150/100 = 1.5 clamps to 1, giving a distance of √50 ≈ 7.07.
            float t = MathHelper.Clamp(Vector2.Dot(v2Point - v2A, v2Line) / fLengthSq, 0f, 1f);
            return Vector2.Distance(v2Point, v2A + v2Line * t);
        }

        public static bool IsPointInPolygon(Vector2 v2Point, Vector2[] av2Polygon)
        {
            bool bInside = false;
            // Even-odd ray casting: j starts at the last vertex, so the closing edge from the last
            // point back to the first is also tested, and an empty array returns false.
            for (int i = 0, j = av2Polygon.Length - 1; i < av2Polygon.Length; j = i++)
            {
                // The first test, which checks that the edge crosses the point's Y, runs first and
                // is short-circuited, so the division below never sees two equal Y values; every
                // edge crossed to the right of the point flips bInside.
                if ((av2Polygon[i].Y > v2Point.Y) != (av2Polygon[j].Y > v2Point.Y) &&
                    v2Point.X < (av2Polygon[j].X - av2Polygon[i].X) * (v2Point.Y - av2Polygon[i].Y) / (av2Polygon[j].Y - av2Polygon[i].Y) + av2Polygon[i].X)
                    bInside = !bInside;
            }
            return bInside;
        }

        public static bool CheckCircularCollisionAgainstPosition(Vector2 v2A, Vector2 v2B, float fRadiusA, float fRadiusB)
        {
            // The comparison is strict, so circles that only touch do not count as colliding.
            return Vector2.Distance(v2A, v2B) < fRadiusA + fRadiusB;
        }

        public static bool CheckCollisionOfListOfPositionsAgainstAPosition(Vector2 v2Pos, IEnumerable<Vector2> lv2Positions, float fDistance)
        {
            // Stops at the first position that is strictly closer than fDistance; an empty
            // sequence gives false.
            foreach (Vector2 v2 in lv2Positions)
                if (Vector2.Distance(v2Pos, v2) < fDistance)
                    return true;
            return false;
        }

        public static List<Vector2> BresenhamLine(int x0, int y0, int x1, int y1)
        {
            List<Vector2> lv2Points = new List<Vector2>();
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            // Integer error term for a line in any octant; for (0,0) to (3,1) the loop adds (0,0),
            // (1,0), (2,1) and (3,1), which includes both ends and gives max(dx, |dy|) + 1 points.
            int err = dx + dy;
            while (true)
            {
                lv2Points.Add(new Vector2(x0, y0));
                if (x0 == x1 && y0 == y1)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
            return lv2Points;
        }

        #endregion

        #region Radians

        public static float Radian_GetDistanceBetweenRadians(float fA, float fB)
        {
            // WrapAngle brings the difference into the range -π to π, so the result lies between 0
            // and π; for example 0.1 and 2π - 0.1 are 0.2 apart, not about 6.08.
            float fDiff = Math.Abs(MathHelper.WrapAngle(fA - fB));
            return fDiff;
        }

        /// <summary>1 if turning by a positive angle reaches the target soonest, else -1.</summary>
        public static int Radian_GetClosestDirectionToTargetRadian(float fCurrent, float fTarget, out float fDifference)
        {
            // From 0 toward 3π/2 the wrapped difference is -π/2, so the result is -1 with
            // fDifference π/2; equal angles give 1.
            float fDiff = MathHelper.WrapAngle(fTarget - fCurrent);
            fDifference = Math.Abs(fDiff);
            return fDiff >= 0 ? 1 : -1;
        }

        public static int Radian_GetClosestDirectionToTargetRadian(float fCurrent, float fTarget)
        {
            float fDifference;
            return Radian_GetClosestDirectionToTargetRadian(fCurrent, fTarget, out fDifference);
        }

        #endregion

        #region Percent curves

        /// <summary>A parabola: 0 at 0, 1 at 0.5, 0 at 1.</summary>
        public static float Percent_RealAndragrad(float fPercent)
        {
            // For example 0.25 gives 0.75, and values outside 0 to 1 go negative.
            return 4f * fPercent * (1f - fPercent);
        }

        public static float Percent_GetPendulum(float fPercent)
        {
            // One full sine cycle over 0 to 1: 0.25 gives 1, 0.75 gives -1, and both ends give 0.
            return (float)Math.Sin(fPercent * TWOPI);
        }

        /// <summary>0 to 1, eased in and out along a cosine.</summary>
        public static float GetCosWave(float fPercent)
        {
            // The slope is zero at 0 and 1; 0.5 gives 0.5.
            return 0.5f - 0.5f * (float)Math.Cos(fPercent * Math.PI);
        }

        /// <summary>0 to 1, fast at both ends and slowing to a near stop at 0.5.</summary>
        public static float Float_PauseInMiddleFrang(float fPercent)
        {
            float f = fPercent - 0.5f;
            // A cubic centred on 0.5: at 0 it gives 4(-0.125) + 0.5 = 0, at 1 it gives 1, and its
            // slope is 3 at the ends and 0 at the middle.
            return 4f * f * f * f + 0.5f;
        }

        /// <summary>Repeating rise over iRise frames, then fall over iFall frames, from 0 to 1 and back.</summary>
        public static float Alpha_GetPartFromRange(int iValue, int iRise, int iFall)
        {
            // iRise + iFall must not be zero, and iValue is expected to be non-negative, since a
            // negative remainder gives a negative result; with iRise 10, iFall 20 and iValue 25,
            // iPos is 25 and the result is 1 - 15/20 = 0.25.
            int iPos = iValue % (iRise + iFall);
            if (iPos < iRise)
                return iPos / (float)iRise;
            return 1f - (iPos - iRise) / (float)iFall;
        }

        public static bool IsWithinRange(int iValue, int iMin, int iMax)
        {
            // Both bounds count as inside.
            return iValue >= iMin && iValue <= iMax;
        }

        public static bool IsWithinRange(float fValue, float fMin, float fMax)
        {
            return fValue >= fMin && fValue <= fMax;
        }

        #endregion

        #region Masks

        /// <summary>
        /// Bit numbers count from 1, so CreateIntMask(1, 3) sets bits 0 and 2 and gives 5.
        /// </summary>
        public static int CreateIntMask(params int[] aiBits)
        {
            int iMask = 0;
            foreach (int i in aiBits)
                iMask |= 1 << (i - 1);
            return iMask;
        }

        public static int AddIntFlag(int iMask, int iBit)
        {
            return iMask | CreateIntMask(iBit);
        }

        public static int RemoveIntFlag(int iMask, int iBit)
        {
            // Clears only the bit given by iBit and keeps the others; removing a bit that is not
            // set leaves the mask unchanged.
            return iMask & ~CreateIntMask(iBit);
        }

        public static bool BitLayerOverlap(int iMaskA, int iMaskB)
        {
            return (iMaskA & iMaskB) != 0;
        }

        /// <summary>
        /// Unlike CreateIntMask, the array index is the bit number counted from 0, so (true, false,
        /// true) gives 5; entries past the eighth shift out of the byte cast and have no effect.
        /// </summary>
        public static byte CreateByteMask(params bool[] abBits)
        {
            byte byMask = 0;
            for (int i = 0; i < abBits.Length; i++)
                if (abBits[i])
                    byMask |= (byte)(1 << i);
            return byMask;
        }

        /// <summary>
        /// Sets the mask position iBit, counted 1 to 8 for bits 0 to 7 (the replay records at
        /// position 1 what GetBitFromByte reads back at bit 0).
        /// </summary>
        public static byte AddByteToMask(byte byMask, int iBit)
        {
            // AddByteToMask(0, 1) gives 1, and GetBitFromByte(1, 0) then returns true.
            return (byte)(byMask | (1 << (iBit - 1)));
        }

        public static bool GetBitFromByte(byte byMask, int iBit)
        {
            return (byMask & (1 << iBit)) != 0;
        }

        #endregion

        #region Randomness

        public static Vector2 RandomizeVector2Direction(Random rand)
        {
            // Returns a unit vector, because RadiansToVector2 gives (cos, sin).
            return RadiansToVector2((float)(rand.NextDouble() * Math.PI * 2));
        }

        public static Vector2 RandomizePositionInsideRectangle(this Rectangle rec, Random rand)
        {
            // NextDouble is below 1, so the point starts at the rectangle's top-left and reaches
            // toward its right and bottom edges.
            return new Vector2(rec.X + (float)rand.NextDouble() * rec.Width, rec.Y + (float)rand.NextDouble() * rec.Height);
        }

        /// <summary>A random angle inside slice iPart of a circle cut into iParts equal slices.</summary>
        public static float RandomizeRadianFromPartOfCircle(int iParts, int iPart, Random rand)
        {
            // With iParts 4 and iPart 1, the angle falls between π/2 and π.
            float fSlice = TWOPI / iParts;
            return fSlice * iPart + fSlice * (float)rand.NextDouble();
        }

        public static T RandomizeAnEnumFromSelected<T>(Random rand, T[] aenChoices)
        {
            // Each entry is equally likely; an empty array fails on the index, because Next(0)
            // returns 0.
            return aenChoices[rand.Next(aenChoices.Length)];
        }

        /// <summary>A new list with the items of lxList in random order.</summary>
        public static List<T> RandomizeList<T>(IEnumerable<T> lxList, Random rand)
        {
            // Copies first, so the source sequence keeps its order.
            List<T> lxOut = new List<T>(lxList);
            ShuffleList(lxOut, rand);
            return lxOut;
        }

        /// <summary>Shuffles the list in place and returns it.</summary>
        public static IList<T> ShuffleList<T>(IList<T> lxList, Random rand = null)
        {
            // With no generator given, CAS.RandomInVisual is used, so calls that pass none all
            // draw from that one shared instance.
            if (rand == null)
                rand = CAS.RandomInVisual;
            // Fisher–Yates: each position from the end swaps with a random position at or before
            // it, so every order is equally likely if rand is uniform.
            for (int i = lxList.Count - 1; i > 0; i--)
            {
                int j = rand.Next(i + 1);
                T xTemp = lxList[i];
                lxList[i] = lxList[j];
                lxList[j] = xTemp;
            }
            return lxList;
        }

        /// <summary>iCount numbers from iMin to iMax (both included); without duplicates unless bAllowDuplicates.</summary>
        public static List<int> GetListOfRandomNumbers(Random rand, int iMin, int iMax, int iCount, bool bAllowDuplicates)
        {
            List<int> li = new List<int>();
            if (bAllowDuplicates)
            {
                for (int i = 0; i < iCount; i++)
                    li.Add(rand.Next(iMin, iMax + 1));
                return li;
            }
            List<int> liPool = new List<int>();
            for (int i = iMin; i <= iMax; i++)
                liPool.Add(i);
            // Draws from a shrinking pool, so if the range holds fewer values than iCount, the
            // list comes back shorter instead of repeating values.
            while (li.Count < iCount && liPool.Count > 0)
            {
                int iIndex = rand.Next(liPool.Count);
                li.Add(liPool[iIndex]);
                liPool.RemoveAt(iIndex);
            }
            return li;
        }

        #endregion

        #region Collections and enums

        /// <summary>The values of a dictionary ordered by their numeric keys.</summary>
        public static List<T> ListSortedByID<T>(IDictionary dixCollection)
        {
            List<long> liKeys = new List<long>();
            Dictionary<long, T> dixByKey = new Dictionary<long, T>();
            foreach (DictionaryEntry xEntry in dixCollection)
            {
                // Keys must convert to a number, or Convert.ToInt64 throws; two keys that convert
                // to the same number are both listed, with the value added last for that number.
                long iKey = Convert.ToInt64(xEntry.Key);
                liKeys.Add(iKey);
                // Each value must be a T, or the cast throws InvalidCastException.
                dixByKey[iKey] = (T)xEntry.Value;
            }
            liKeys.Sort();
            List<T> lxOut = new List<T>();
            foreach (long iKey in liKeys)
                lxOut.Add(dixByKey[iKey]);
            return lxOut;
        }

        public static List<T> Enum_MembersAsList<T>()
        {
            // T must be an enum type, or GetValues throws; the members come back sorted by their
            // underlying values.
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        #endregion

        #region Text and time

        /// <summary>1 gives "A", 2 gives "B" and so on.</summary>
        public static string NumberToLetter(int iNumber, bool bLowerCase = false)
        {
            // There is no range check, so numbers above 26 run on into the characters that follow
            // 'Z' or 'z'.
            char c = (char)((bLowerCase ? 'a' : 'A') + iNumber - 1);
            return c.ToString();
        }

        /// <summary>Breaks the text into lines no wider than iWidth pixels in the given font; "{...}" tags take no width.</summary>
        public static string String_CutToSize(this string sText, int iWidth, SpriteFont font)
        {
            return String_CutToSize(sText, iWidth, font, true);
        }

        /// <summary>Breaks the text into lines no wider than iWidth pixels; bIgnoreTags leaves "{...}" tags out of the measured width.</summary>
        public static string String_CutToSize(string sText, int iWidth, SpriteFont font, bool bIgnoreTags)
        {
            if (sText == null)
                return null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Existing line breaks are kept, and each line is wrapped on its own.
            string[] asLines = sText.Split('\n');
            for (int l = 0; l < asLines.Length; l++)
            {
                if (l > 0)
                    sb.Append('\n');
                string sLine = "";
                foreach (string sWord in asLines[l].Split(' '))
                {
                    string sTry = sLine == "" ? sWord : sLine + " " + sWord;
                    // Tags are removed only from the measured copy, so they stay in the output
                    // text.
                    string sMeasured = bIgnoreTags ? System.Text.RegularExpressions.Regex.Replace(sTry, "\\{[^}]*\\}", "") : sTry;
                    // The check on sLine != "" means a single word wider than iWidth is still
                    // placed on its own line and is not split.
                    if (sLine != "" && font.MeasureString(sMeasured).X > iWidth)
                    {
                        sb.Append(sLine).Append('\n');
                        sLine = sWord;
                    }
                    else
                        sLine = sTry;
                }
                sb.Append(sLine);
            }
            return sb.ToString();
        }

        public static string String_ConvertFromKeyEnum(LocalInputHelper.KeyOrMouse xKey, String_ConvertFromKeyEnum_Settings enSettings)
        {
            string s = xKey.ToString();
            // Without the MouseButtonAsMouseX flag, mouse buttons keep their ToString name, as do
            // buttons not listed in the switch.
            if (xKey.bIsMouseButton && (enSettings & String_ConvertFromKeyEnum_Settings.MouseButtonAsMouseX) != 0)
            {
                switch (xKey.mouse)
                {
                    case LocalInputHelper.MouseButton.Left_Mouse: s = "Mouse 1"; break;
                    case LocalInputHelper.MouseButton.Right_Mouse: s = "Mouse 2"; break;
                    case LocalInputHelper.MouseButton.Middle_Mouse: s = "Mouse 3"; break;
                    case LocalInputHelper.MouseButton.MouseXB1: s = "Mouse 4"; break;
                    case LocalInputHelper.MouseButton.MouseXB2: s = "Mouse 5"; break;
                }
            }
            // Runs after the mouse renaming, so it applies to whatever name was chosen above.
            if ((enSettings & String_ConvertFromKeyEnum_Settings.UnderscoreAsSpace) != 0)
                s = s.Replace("_", " ");
            return s;
        }

        public static string String_ConvertFromKeyEnum(LocalInputHelper.KeyOrMouse xKey, int iSettings)
        {
            // The int is cast without a check, so 3 asks for both conversions.
            return String_ConvertFromKeyEnum(xKey, (String_ConvertFromKeyEnum_Settings)iSettings);
        }

        /// <summary>Frames at 60 per second as "m:ss.hh".</summary>
        public static string GetMinutesSecondsHundredsFromFrames(long iFrames)
        {
            // Converts to hundredths first; 3725 frames gives 6208 hundredths, which formats as
            // "1:02.08", and minutes are not wrapped into hours.
            long iHundreds = iFrames * 100 / 60;
            return (iHundreds / 6000) + ":" + (iHundreds / 100 % 60).ToString("00") + "." + (iHundreds % 100).ToString("00");
        }

        /// <summary>Frames at 60 per second as "h:mm:ss".</summary>
        public static string GetHoursMinutesSecondsFromFrames(long iFrames)
        {
            // Fractions of a second are dropped; 216000 frames gives 3600 seconds, which formats
            // as "1:00:00".
            long iSeconds = iFrames / 60;
            return (iSeconds / 3600) + ":" + (iSeconds / 60 % 60).ToString("00") + ":" + (iSeconds % 60).ToString("00");
        }

        public static string GetFromClipboard()
        {
            // Returns an empty string when the clipboard holds no text, and Windows Forms requires
            // an STA thread for clipboard access.
            return System.Windows.Forms.Clipboard.GetText();
        }

        #endregion

        #region Textures

        public static Color GetColorFromTexturePosition(Point p, Texture2D tx)
        {
            Color[] ac = new Color[1];
            // Reads a single pixel from mip level 0 into a one-element array.
            tx.GetData(0, new Rectangle(p.X, p.Y, 1, 1), ac, 0, 1);
            return ac[0];
        }

        public static Texture2D GetTextureFromKeyboardKey(Keys enKey)
        {
            switch (enKey)
            {
                case Keys.Up: return InGameMenu.txWindow_HelpBarBot_Key_ArrowUp;
                case Keys.Right: return InGameMenu.txWindow_HelpBarBot_Key_ArrowRight;
                case Keys.Down: return InGameMenu.txWindow_HelpBarBot_Key_ArrowDown;
                case Keys.Left: return InGameMenu.txWindow_HelpBarBot_Key_ArrowLeft;
            }
            // Keys other than the four arrows have no icon and return null.
            return null;
        }

        public static Texture2D GetTextureFromGamepadButton(Buttons enButton)
        {
            switch (enButton)
            {
                case Buttons.A: return InGameMenu.txWindow_HelpBarBot_Xbox_A;
                case Buttons.B: return InGameMenu.txWindow_HelpBarBot_Xbox_B;
                case Buttons.X: return InGameMenu.txWindow_HelpBarBot_Xbox_X;
                case Buttons.Y: return InGameMenu.txWindow_HelpBarBot_Xbox_Y;
                case Buttons.Start: return InGameMenu.txWindow_HelpBarBot_Xbox_Start;
                case Buttons.Back: return InGameMenu.txWindow_HelpBarBot_Xbox_Back;
                case Buttons.RightShoulder: return InGameMenu.txWindow_HelpBarBot_Xbox_RB;
                case Buttons.LeftShoulder: return InGameMenu.txWindow_HelpBarBot_Xbox_LB;
                case Buttons.RightTrigger: return InGameMenu.txWindow_HelpBarBot_Xbox_RT;
                case Buttons.LeftTrigger: return InGameMenu.txWindow_HelpBarBot_Xbox_LT;
            }
            // Unlike the keyboard lookup, buttons not in the switch get a default icon instead of
            // null.
            return InGameMenu.txWindow_HelpBarBot_Xbox_Default;
        }

        #endregion
    }
}
