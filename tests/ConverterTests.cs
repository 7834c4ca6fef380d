/*
 * Checks the string converters' round trips and their fallbacks on text that cannot be parsed.
 * Also checks that a BindingProperty name declared on a base property is found through an
 * override.
 */
using System.Reflection;
using WelneLio.UI.Converters;
using Xunit;

namespace WelneLio.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ConvertersRoundTripAndFallBackOnBadText()
        {
            Assert.Equal("42", Int32ToString.Convert(42));
            Assert.Equal(42, Int32ToString.ConvertBack("42"));
            Assert.Equal(0, Int32ToString.ConvertBack("x"));
            // 4294967296 is one past UInt32.MaxValue, so the overflow gives 0 instead of an
            // exception.
            Assert.Equal(0u, UInt32ToString.ConvertBack("4294967296"));

            Assert.Null(NullableInt32ToString.Convert(null));
            Assert.Equal(-5, NullableInt32ToString.ConvertBack("-5"));
            Assert.Null(NullableInt32ToString.ConvertBack(""));
            // 256 overflows a byte, and the nullable converter gives null here, not 0.
            Assert.Null(NullableByteToString.ConvertBack("256"));
        }

        private class Base
        {
            [BindingProperty("name")]
            public virtual string Value { get; set; }
        }

        private class Derived : Base
        {
            public override string Value { get; set; }
        }

        [Fact]
        public void BindingNameIsReadFromAnOverridingProperty()
        {
            // Derived.Value carries no attribute of its own, so the name has to come from
            // Base.Value.
            var attribute = typeof(Derived).GetProperty(nameof(Derived.Value)).GetCustomAttribute<BindingPropertyAttribute>();
            Assert.Equal("name", attribute.Name);
        }
    }
}
