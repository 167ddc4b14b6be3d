/*
 * Extension methods that test whether doubles are finite and compare doubles against a tolerance.
 * The finiteness check underlies the rest: the ordering comparisons return false whenever either
 * input is NaN or infinite, while EqualsEpsilon can optionally treat matching infinities or two
 * NaNs as equal. The nullable overloads settle null cases first and then delegate to the double
 * version.
 */
using System;
using CyveLia.Models;

#pragma warning disable S101 // Class names should comply with a naming convention
namespace CyveLia.Extensions
#pragma warning restore S101 // Class names should comply with a naming convention
{




    public static class ConvertExtensions
    {




        public static bool IsValidNumber(this double value)
        {
            return !double.IsInfinity(value) && !double.IsNaN(value);
        }



        public static bool IsValidNumberNotNull(this ISimplePoint2D point)
        {
            if (point is null) { return false; }
            // A point counts as valid only when both coordinates are finite.
            return point.X.IsValidNumber() && point.Y.IsValidNumber();
        }



        public static bool IsGreaterThanEpsilon(this double value1, double value2, double epsilon)
        {
            if (!value1.IsValidNumber() || !value2.IsValidNumber())
            {
                return false;
            }

            // Register value1 is greater than value2, when considering epsilon
            return value2 + epsilon < value1;
        }



        public static bool IsGreaterOrEqualThanEpsilon(this double value1, double value2, double epsilon)
        {
            if (!value1.IsValidNumber() || !value2.IsValidNumber())
            {
                return false;
            }

            // Register value1 is greater or equal than value 2
            return value2 - epsilon <= value1;
        }




        public static bool EqualsEpsilon(this double value1, double value2, double epsilon, bool considerNonReal)
        {
            // The checks run in order. Same-sign infinities or two NaNs are equal, and any other
            // pairing with a non-real value is false, so infinity against NaN returns false at the
            // infinity branch.
            if (considerNonReal)
            {
                if (double.IsNegativeInfinity(value1) && double.IsNegativeInfinity(value2))
                {
                    return true;
                }
                else if (double.IsNegativeInfinity(value1) || double.IsNegativeInfinity(value2))
                {
                    return false;
                }
                if (double.IsPositiveInfinity(value1) && double.IsPositiveInfinity(value2))
                {
                    return true;
                }
                else if (double.IsPositiveInfinity(value1) || double.IsPositiveInfinity(value2))
                {
                    return false;
                }
                if (double.IsNaN(value1) && double.IsNaN(value2))
                {
                    return true;
                }
                else if (double.IsNaN(value1) || double.IsNaN(value2))
                {
                    return false;
                }
            }
            else
            {
                if (!value1.IsValidNumber() || !value2.IsValidNumber())
                {
                    return false;
                }
            }

            // The tolerance is inclusive. For example, 1.0 and 1.25 with epsilon 0.25 are equal.
            return Math.Abs(value1 - value2) <= epsilon;
        }



        /// <summary>
        /// Compares with double.Epsilon; any non-real input gives false.
        /// </summary>
        public static bool EqualsEpsilon(this double value1, double value2)
        {
            // double.Epsilon is the smallest positive double, so this is in effect exact equality
            // except at the tiniest magnitudes.
            return value1.EqualsEpsilon(value2, double.Epsilon, false);
        }




        public static bool EqualsEpsilon(this double? value1, double? value2, double epsilon)
        {
            // This passes considerNonReal as false, so two nulls are still equal but NaN or
            // infinity is not.
            return value1.EqualsEpsilon(value2, epsilon, false);
        }



        public static bool EqualsEpsilon(this double? value1, double? value2, double epsilon, bool considerNonReal)
        {
            if (!value1.HasValue && !value2.HasValue)
            {
                return true;
            }

            // One null and one value give false.
            return
                value1.HasValue && value2.HasValue &&
                value1.Value.EqualsEpsilon(value2.Value, epsilon, considerNonReal);
        }
    }
}
