/*
 * Checks that FormatDecimalNum rewrites a comma-decimal number in place and returns true, and
 * otherwise returns false with the text unchanged.
 */
using Utils.Str;
using Xunit;

public class FormatterTests {
    [Fact]
    public void DatabaseNumberBecomesDisplayFormat() {
        string text = "1234,5";
        Assert.True(Formatter.FormatDecimalNum(ref text));
        // Comma becomes point, thousands split by a space, three decimals.
        Assert.Equal("1 234.500", text);
    }

    [Fact]
    public void TextThatIsNoNumberIsLeftAsItWas() {
        foreach (string given in new[] { "abc", "" }) {
            string text = given;
            Assert.False(Formatter.FormatDecimalNum(ref text));
            Assert.Equal(given, text);
        }
    }
}
