/*
 * Distinguishes landscape from portrait orientation as two enum values.
 */
namespace CaldaRex.Wcf.Model
{
    public enum Orientation
    {
        LANDSCAPE,
        PORTRAIT
    }
}
