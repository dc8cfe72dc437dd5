using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using Xunit;

namespace MasterSetup.Tests
{
    /// <summary>
    /// The search term marks of the product set details (Products.SetProductSetDetails).
    /// </summary>
    public class SearchTermTests
    {
        private static readonly string[] Texts = { "Beta tools", "[b]beta[/b] and [color=#0000FF]Gamma[/color]", null };

        [Theory]
        [InlineData("b", 2, true, "[color=#FF8C00]B[/color]eta tools|[b][u][color=#FF8C00]b[/color][/u]eta[/b] and [color=#0000FF]Gamma[/color]|")]
        [InlineData("beta", 2, true, "[color=#FF8C00]Beta[/color] tools|[b][u][color=#FF8C00]beta[/color][/u][/b] and [color=#0000FF]Gamma[/color]|")]
        [InlineData("beta", 2, false, "[color=#FF8C00]Beta[/color] tools|[b][color=#FF8C00]beta[/color][/b] and [color=#0000FF]Gamma[/color]|")]
        [InlineData("ga.ma", 1, true, "Beta tools|[b]beta[/b] and [color=#0000FF][u][color=#FF8C00]Gamma[/color][/u][/color]|")]
        [InlineData("delta", 1, true, "Beta tools|[b]beta[/b] and [color=#0000FF]Gamma[/color]|")]
        public void HighlightSearchTerm_MarksHitsOutsideTagsAndTheCurrentHit(string term, int index, bool selected, string expected)
        {
            Assert.True(Texts.TryHighlightSearchTerm(term));
            Assert.Equal(expected, string.Join("|", Texts.HighlightSearchTerm(term, index, selected)));
        }

        [Theory]
        [InlineData("(")]
        [InlineData("C++")]
        public void TryHighlightSearchTerm_RejectsTermsThatAreNoPattern(string term)
        {
            Assert.False(Texts.TryHighlightSearchTerm(term));
        }
    }
}
