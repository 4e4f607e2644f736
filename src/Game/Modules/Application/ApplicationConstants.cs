/*
 * One constant: the default server port, 7979, as a ushort.
 */
namespace Game.Modules.Application
{
    public static class ApplicationConstants
    {
        public const ushort DefaultServerPort = 7979;
    }
}
