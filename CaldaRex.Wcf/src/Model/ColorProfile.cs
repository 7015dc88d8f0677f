/*
 * Enumerates color profiles passed with a backlight mode to SetColorProfile.
 */
namespace CaldaRex.Wcf.Model
{
    public enum ColorProfile
    {
        PROFILE_NONE, PROFILE_2D_D75, PROFILE_2D_D75V, PROFILE_2D_D75S, PROFILE_2D_EVT1, PROFILE_3D_BOOST
    }
}
