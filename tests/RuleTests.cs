using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TriviaData;
using Xunit;

namespace TriviaGame.Tests
{
    public class RuleTests
    {
        [Fact]
        public void TextWrapBreaksBeforeTheWordThatReachesTheWidthLessFive()
        {
            // Every character 10 px wide; no texture is needed to measure.
            var chars = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
            var none = chars.Select(c => Rectangle.Empty).ToList();
            var font = new SpriteFont(null, none, none, chars, 12, 0, chars.Select(c => new Vector3(0, 10, 0)).ToList(), null);

            // "aa bbbb" is 70 px; "aa bbbb cc" is 100 px, under 103 but not under 103 - 5.
            Assert.Equal("aa bbbb \ncc \n", TextWrap.WrapText("aa bbbb cc", 103, font).ToString());
            // A first word too wide alone gives an empty line first.
            Assert.Equal("\naaaaaaaaaaaa \n", TextWrap.WrapText("aaaaaaaaaaaa", 103, font).ToString());
        }

        [Fact]
        public void QuestionCountAndTotalPointsTreatNullQuestionsAsNone()
        {
            Assert.Equal((0, 0), Count(new TriviaLevelData("Empty", null)));
            var questions = new[] { new QuestionData(), new QuestionData() };
            Assert.Equal((2, 24), Count(new TriviaLevelData("Two", questions)));
        }

        static (int, int) Count(TriviaLevelData level) { return (level.QuestionCount, level.TotalPoints); }
    }
}
