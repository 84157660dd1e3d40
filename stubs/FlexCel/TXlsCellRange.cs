// Stand-in for FlexCel's cell range (FlexCel.Core.TXlsCellRange), which no package registry serves:
// only the members that this project reads.
namespace FlexCel.Core
{
    public class TXlsCellRange
    {
        public int Top { get; set; }
        public int Left { get; set; }
    }
}
