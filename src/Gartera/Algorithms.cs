using System.Collections.Generic;

namespace Gartera.Algorithms
{
    /// <summary>
    /// Disjoint sets with path compression. Union_set(a, b) hangs b's root under a's root.
    /// </summary>
    public class DSU<T>
    {
        private Dictionary<T, T> _parent = new Dictionary<T, T>();

        public void Make_set(T x)
        {
            _parent[x] = x;
        }

        public T Find_set(T x)
        {
            T p = _parent[x];
            if (EqualityComparer<T>.Default.Equals(p, x))
                return x;
            return _parent[x] = Find_set(p);
        }

        public void Union_set(T a, T b)
        {
            T ra = Find_set(a), rb = Find_set(b);
            if (!EqualityComparer<T>.Default.Equals(ra, rb))
                _parent[rb] = ra;
        }
    }

    /// <summary>
    /// A bijection on 0..m-1: x -> (x * k + s) mod m, with k coprime to m.
    /// </summary>
    public class CoderByModulo
    {
        private const long _k = 7919;
        private const long _s = 104729;
        private long _m;
        private long _kInverse;

        public CoderByModulo(int m)
        {
            _m = m;
            // Extended Euclid for k^-1 mod m.
            long r0 = m, r1 = _k % m, t0 = 0, t1 = 1;
            while (r1 != 0)
            {
                long q = r0 / r1, r = r0 - q * r1, t = t0 - q * t1;
                r0 = r1; r1 = r; t0 = t1; t1 = t;
            }
            _kInverse = _Mod(t0);
        }

        public int Coder(int x)
        {
            return (int)_Mod(_Mod(x) * _k + _s);
        }

        public int Decoder(int y)
        {
            return (int)_Mod(_Mod(y - _s) * _kInverse);
        }

        private long _Mod(long v)
        {
            return (v % _m + _m) % _m;
        }
    }
}
