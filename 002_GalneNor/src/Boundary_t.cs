/*
 * Gives each listed accelerometer part a bound; two parts share 5738.
 */
namespace GalneNor
{

    public enum Boundary_t
    {
        LSM303DLHC_ACCELEROMETER_BOUND = 350,    // For analyzing accelerometer data
        LSM303D_ACCELEROMETER_BOUND = 5738,
        LSM303C_ACCELEROMETER_BOUND = 5738,

    }

}
