// Stand-in for the Ext.Random MersenneTwister plugin: the MT19937 generator (Matsumoto and Nishimura, 1998).
namespace Ext.Random
{
    /// <summary>
    /// MT19937 pseudo-random generator; the same seed always gives the same sequence.
    /// </summary>
    public class MersenneTwister
    {
        const int N = 624;
        const int M = 397;
        const uint MatrixA = 0x9908b0df;
        const uint UpperMask = 0x80000000;
        const uint LowerMask = 0x7fffffff;

        readonly uint[] mt = new uint[N];
        int mti;

        public MersenneTwister(int seed)
        {
            mt[0] = (uint)seed;
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            }
        }

        /// <summary>
        /// A number from minValue to maxValue, both included.
        /// </summary>
        public uint NextUInt32(uint minValue, uint maxValue)
        {
            ulong range = (ulong)maxValue - minValue + 1;
            return minValue + (uint)((NextUInt32() * range) >> 32);
        }

        uint NextUInt32()
        {
            if (mti >= N)
            {
                for (int kk = 0; kk < N; kk++)
                {
                    uint y = (mt[kk] & UpperMask) | (mt[(kk + 1) % N] & LowerMask);
                    mt[kk] = mt[(kk + M) % N] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }
                mti = 0;
            }

            uint x = mt[mti++];
            x ^= x >> 11;
            x ^= (x << 7) & 0x9d2c5680;
            x ^= (x << 15) & 0xefc60000;
            x ^= x >> 18;
            return x;
        }
    }
}
