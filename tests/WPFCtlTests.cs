using WPFCtl.Simple;
using Xunit;

namespace BELLETO.Tests
{
    // 019: the rules under the controls that run without a window.
    public class WPFCtlTests
    {
        // A grid layout and its pane count convert into each other (the plan and TV-wall layouts store and
        // send the count); a count without a named layout is L_Other + n, whose text is the count itself,
        // which the TV wall reads back as a count.
        [Fact]
        public void LayoutsAndPaneCountsConvertIntoEachOther()
        {
            Assert.Equal(new[] { 1, 4, 8, 9, 16 }, new[] { (int)LayoutTypes.L_1X1, (int)LayoutTypes.L_2X2, (int)LayoutTypes.L_1x1X7, (int)LayoutTypes.L_3X3, (int)LayoutTypes.L_4X4 });
            Assert.Equal(LayoutTypes.L_3X3, (LayoutTypes)9);
            Assert.Equal("5", (LayoutTypes.L_Other + 5).ToString());
            Assert.True(LayoutTypes.L_None < LayoutTypes.L_1X1 && LayoutTypes.L_4X4 < LayoutTypes.FullPane);
        }

        // The search box and the name sorting match a name by the initials of its Chinese characters;
        // any other character stays as it is.
        [Fact]
        public void NamesAreSearchedByTheInitialsOfTheirChineseCharacters()
        {
            Assert.Equal("BJZA1", new PinYinHelpCom().GetFirstPinYin("北京站A1"));
            Assert.Equal("BJZA1", PinYinHelper.GetFirstPinYin("北京站A1"));
        }
    }
}
