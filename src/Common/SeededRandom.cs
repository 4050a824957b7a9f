namespace Belretec.Common
{
    /// <summary>
    /// Random numbers from a seed (xorshift128): the same seed gives the same draws on every
    /// device, and Clone copies the state so that both copies go on with the same draws.
    /// </summary>
    public class SeededRandom
    {
        private uint x, y, z, w;

        public SeededRandom(int seed)
        {
            x = (uint)seed;
            y = x * 1812433253u + 1u;
            z = y * 1812433253u + 1u;
            w = z * 1812433253u + 1u;
        }

        private SeededRandom(SeededRandom source)
        {
            x = source.x;
            y = source.y;
            z = source.z;
            w = source.w;
        }

        public SeededRandom Clone()
        {
            return new SeededRandom(this);
        }

        private uint NextUInt()
        {
            var t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        /// <summary>
        /// A non-negative int below int.MaxValue.
        /// </summary>
        public int Next()
        {
            return (int)(NextUInt() % int.MaxValue);
        }

        /// <summary>
        /// min inclusive, max exclusive; min when the range is empty.
        /// </summary>
        public int Next(int min, int max)
        {
            if (max <= min)
                return min;
            return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
        }

        /// <summary>
        /// In [0, 1).
        /// </summary>
        public double NextDouble()
        {
            return NextUInt() / 4294967296.0;
        }

        public double NextDouble(double min, double max)
        {
            return min + NextDouble() * (max - min);
        }
    }
}
