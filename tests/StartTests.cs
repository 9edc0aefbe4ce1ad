/*
 * Checks that the main form starts with its title prefix and that MatchArray's pattern tables are
 * loaded, such as the blank pattern of three or more underscores.
 */
using TorneBex.DJTool.code.core;
using Xunit;

namespace Tests
{
    public class StartTests : AppTest
    {
        public StartTests(ServerFixture server) : base(server) { }

        [Fact]
        public void Start_LoadsMainFormAndTheTemplatePatterns()
        {
            Assert.StartsWith("导卷工具-", Main.Text);
            Assert.Contains("[一二三四五六七八九十]", MatchArray.BigSubjectPre[0]);
            Assert.Equal("([_]{3,})", MatchArray.matchSpaceNum);
            Assert.Contains("答案", MatchArray.Answer[0]);
        }
    }
}
