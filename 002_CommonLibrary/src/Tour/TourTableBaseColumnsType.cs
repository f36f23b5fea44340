/*
 * Numbers the base tour table columns as Enabled, then Name, then Dwell.
 */
namespace CommonLibrary.Tour
{
    public enum TourTableBaseColumnsType
    {
        Enabled = 0,

        Name = 1,

        Dwell = 2
    }
}
