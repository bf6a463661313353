/*
 * Checks that HiconScrambleFunc round-trips: scrambling each of the 256 byte values with true,
 * then false, returns the original value.
 */
using System;
using Xunit;
using static MelsaVio.Device.Comms;

namespace MelsaVio.Device.Tests
{
    public class CommsTests
    {
        [Fact]
        void ScrambleTest()
        {
            for (int i = 0; i < 256; i++)
            {
                if (Comms.HiconScrambleFunc(Comms.HiconScrambleFunc((byte)i, true), false) != i) throw new Exception();
            }
        }
    }
}
