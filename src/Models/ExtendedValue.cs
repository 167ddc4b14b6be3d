/*
 * Generic value paired with a unit string. Validation status and message are set by callers
 * separately, and IsValid starts as false.
 */
namespace CyveLia.Models
{
    public class ExtendedValue<T>
    {
        public ExtendedValue(T value, string unit)
        {
            Value = value;
            Unit = unit;
        }
        public T Value { get; set; }
        public string Unit { get; set; }

        public bool IsValid { get; set; }
        public string ValidationError { get; set; }
    }
}
