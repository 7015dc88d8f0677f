/*
 * Selects the 2D or 3D backlight mode for backlight and color calls.
 */
namespace CaldaRex.Wcf.Model
{
    public enum BacklightMode
    {
        MODE_2D, MODE_3D
    }
}
