/*
 * Contract for a multi-position sample changer: a 1-based current position, total and enabled
 * position counts, and moves home, to the first or next position, or to a given one.
 */
namespace InstrumentInterface
{
    public interface IMultiSampleHandler
    {
        /// <summary>
        /// 1-based index
        /// </summary>
        int CurrentPosition { get; set; }

        int Positions { get; }
        int EnabledPositionCount { get; }

        /// <summary>
        /// 1-based index
        /// </summary>
        int[] EnabledPositions { get; set; }
        void MoveHome();
        void MoveFirst();
        void MoveNext();
        void MoveTo(int position);
    }
}
