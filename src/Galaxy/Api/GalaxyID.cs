/*
 * Both ID accessors return zero, whatever the instance holds.
 */
using System;

namespace Galaxy.Api
{
    public class GalaxyID
    {
        public UInt64 ToUint64()
        {
            return 0;
        }

        public UInt64 GetRealID()
        {
            return 0;
        }
    }
}
