/*
 * Packs param into the low 24 bits and zoneIndex + 1 into the top byte, while zone -1 leaves that
 * byte zero; zone 0 with param 5 gives 0x01000005.
 */
using System;

namespace PriviTia
{
    public static class Utilities
    {
        public static int MakeMCCPlaybackParam(int param, int zoneIndex)
        {
            if (zoneIndex < -1) { throw new ArgumentOutOfRangeException("zoneIndex", "Invalid Zone Index provided (less than -1): " + zoneIndex); }
            if (zoneIndex == -1) { return param & 0xFFFFFF; }
            return Convert.ToInt32(((zoneIndex + 1) << 24) & 0xFF000000 | param & 0xFFFFFF);
        }
    }
}
