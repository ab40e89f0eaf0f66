/*
 * Shared durations, in seconds, for pushing, falling into holes and entering bands.
 */
namespace proSmallPusher
{
    public static class CommonHandle
    {
        public static float pushTime = 0.15f;//推方块的时间
        public static float inHoleTime = 1f;//进坑的时间
        public static float bandTime = 1f;//进传送带的时间
    }
}
