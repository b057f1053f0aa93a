/*
 * Holds one internal constant, the default clamp value, as an enum member.
 */
namespace GalneNor
{
    enum LocalConstants
    {
        DEFAULT_CLAMP_VALUE = 5000,
    }
}
