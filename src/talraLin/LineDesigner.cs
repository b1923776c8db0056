/*
 * Declares an internal class with only an empty constructor and no state.
 */
namespace talraLin
{
    class LineDesigner
    {
        public LineDesigner()
        {
        }
    }
}
