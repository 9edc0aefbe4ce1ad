/*
 * Position record for one matched paragraph: its 0-based index, its Word character start and end,
 * and a prelength.
 */
using Microsoft.Office.Interop.Word;
using TorneBex.DJTool.code.core;

namespace TorneBex.DJTool.code.mode
{
    public class SubjectInfo
    {
        public int paragraphsStart;
        public int paragraphsEnd;
        public int paragraphsNum;
        public int prelength;
    }
}
