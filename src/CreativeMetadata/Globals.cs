/*
 * Holds process-wide statics: a concurrency limit fixed at five and a shared semaphore assigned at
 * startup.
 */
using System.Threading;

namespace Bratevik.WebApi.CreativeMetadata
{
    public static class Globals
    {
        static Globals()
        {
            maxConcurrencyGlobal = 5;
        }

        public static int maxConcurrencyGlobal { get; private set; }

        public static SemaphoreSlim globalThrottler { get; set; }
    }
}
