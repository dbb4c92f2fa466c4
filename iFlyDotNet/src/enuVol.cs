/*
 * Declares five int-backed volume levels, valued 0 through 4 in order.
 */
namespace iFlyDotNet
{
    public enum enuVol : int
    {
        /// <summary>
        /// Unassigned, so this is 0 and x_loud is 4.
        /// </summary>
        x_soft,
        soft,
        medium,
        loud,
        x_loud
    }
}
