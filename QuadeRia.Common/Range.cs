/*
 * An inclusive value range that can also be empty: default(Range<T>) carries no data, Add merges
 * two ranges into the smallest range covering both, Contains tests membership, and equality and
 * hashing treat all empty ranges as one value.
 */
using System;
using System.Collections.Generic;

namespace QuadeRia.Common
{
    /// <summary>
    /// 值范围 [Minimum, Maximum]。默认值(default)没有数据，HasData 为 false；
    /// 用构造函数建立的范围 HasData 为 true。比较通过 Comparer&lt;T&gt;.Default 进行，
    /// 所以 T 不需要约束（例如 Range&lt;IComparable&gt; 里装的是装箱的 double）。
    /// </summary>
    public struct Range<T> : IEquatable<Range<T>>
    {
        private readonly T _minimum;
        private readonly T _maximum;
        /// <summary>
        /// False only for default(Range&lt;T&gt;); the constructor always sets it, even when
        /// minimum is greater than maximum.
        /// </summary>
        private readonly bool _hasData;

        public Range(T minimum, T maximum)
        {
            _minimum = minimum;
            _maximum = maximum;
            _hasData = true;
        }

        public T Minimum
        {
            get { return _minimum; }
        }

        public T Maximum
        {
            get { return _maximum; }
        }

        /// <summary>
        /// 是否有数据，default(Range&lt;T&gt;) 为 false
        /// </summary>
        public bool HasData
        {
            get { return _hasData; }
        }

        /// <summary>
        /// 返回同时包含两个范围的最小范围；没有数据的范围不起作用
        /// </summary>
        public Range<T> Add(Range<T> range)
        {
            // An empty side returns the other unchanged, so folding Add over many ranges starting
            // from default gives the range covering them all, and two empty ranges give an empty
            // one.
            if (!_hasData)
            {
                return range;
            }
            if (!range._hasData)
            {
                return this;
            }
            Comparer<T> comparer = Comparer<T>.Default;
            // Example: [1, 5] added to [3, 9] gives [1, 9]; on a tie the existing bound is kept.
            T min = comparer.Compare(range._minimum, _minimum) < 0 ? range._minimum : _minimum;
            T max = comparer.Compare(range._maximum, _maximum) > 0 ? range._maximum : _maximum;
            return new Range<T>(min, max);
        }

        /// <summary>
        /// Minimum &lt;= value &lt;= Maximum；没有数据时为 false
        /// </summary>
        public bool Contains(T value)
        {
            if (!_hasData)
            {
                return false;
            }
            Comparer<T> comparer = Comparer<T>.Default;
            // Both bounds count: [1, 5] contains 1 and 5 but not 5.5.
            return comparer.Compare(_minimum, value) <= 0 && comparer.Compare(value, _maximum) <= 0;
        }

        public bool Equals(Range<T> other)
        {
            if (_hasData != other._hasData)
            {
                return false;
            }
            // Two empty ranges are equal whatever their fields hold.
            if (!_hasData)
            {
                return true;
            }
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            return comparer.Equals(_minimum, other._minimum) && comparer.Equals(_maximum, other._maximum);
        }

        public override bool Equals(object obj)
        {
            return obj is Range<T> && Equals((Range<T>)obj);
        }

        public override int GetHashCode()
        {
            if (!_hasData)
            {
                // Empty ranges hash to 0 to agree with Equals; a null bound counts as 0, and the
                // multiply wraps around in the default unchecked context.
                return 0;
            }
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            int hash = _minimum == null ? 0 : comparer.GetHashCode(_minimum);
            return hash * 31 + (_maximum == null ? 0 : comparer.GetHashCode(_maximum));
        }

        public static bool operator ==(Range<T> left, Range<T> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Range<T> left, Range<T> right)
        {
            return !left.Equals(right);
        }
    }
}
