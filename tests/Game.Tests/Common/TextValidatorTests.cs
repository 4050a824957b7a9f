/*
 * Checks the text validator's rules on entered text: a byte length in which wide characters count
 * two, a character length in which a surrogate pair counts one, rejection of tags and pictographs,
 * and how a list of rules is applied in turn.
 */
using System.Collections.Generic;
using Belretec.Common;
using Xunit;

namespace Game.Tests.Common
{
    public class TextValidatorTests
    {
        private static readonly TextValidator Validator = TextValidator.Instance;

        [Fact]
        public void ByteLengthCountsWideCharactersTwice()
        {
            // A limit of 4 fits four narrow characters or two wide ones: four half-width kana
            // pass, but two wide characters plus "a" make 5.
            var rule = Validator.LengthByteValidation(4);

            Assert.True(Validator.Validate("abcd", rule));
            Assert.True(Validator.Validate("ｱｲｳｴ", rule));
            Assert.True(Validator.Validate("あい", rule));
            Assert.False(Validator.Validate("あいa", rule));
        }

        [Fact]
        public void SurrogatePairsCountAsOneCharacter()
        {
            var rule = Validator.LengthSurrogateValidation(2);

            // The first character is a surrogate pair, so this string counts as 2 although its
            // Length is 3.
            Assert.True(Validator.Validate("𠀋a", rule));
            Assert.False(Validator.Validate("𠀋ab", rule));
        }

        [Fact]
        public void TagsAndPictographsAreRejected()
        {
            Assert.False(Validator.Validate("<b>name</b>", Validator.TagValidation()));
            Assert.True(Validator.Validate("a < b", Validator.TagValidation()));
            Assert.False(Validator.Validate("name😀", Validator.PictgraphValidation()));
        }

        [Fact]
        public void RoundBracketsAreNoPictographs()
        {
            Assert.True(Validator.Validate("name(2)", Validator.PictgraphValidation()));
        }

        [Fact]
        public void RulesStopAtTheFirstFailure()
        {
            var calls = 0;
            var rules = new List<TextValidator.Validation>
            {
                Validator.EmptyValidation(),
                str => { calls++; return true; },
            };

            // Whitespace alone fails the empty rule, so the counting rule after it never runs.
            Assert.False(Validator.Validate("  ", rules));
            Assert.Equal(0, calls);
            Assert.True(Validator.Validate("name", rules));
            Assert.Equal(1, calls);
        }
    }
}
