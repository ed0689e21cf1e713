/*
 * Two named statuses; ERROR_500 comes first, so default(LPStatus) is ERROR_500.
 */
namespace GallaLor
{
    // Status wrapper:
    public enum LPStatus
    {
        ERROR_500,
        OK_200,
    }
}
