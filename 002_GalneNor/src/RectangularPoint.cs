/*
********************************************************************************
*
* @file        RectangularPoint.cs
* @brief       Class to handle rectangular points
*
********************************************************************************
*/

/* Includes ----------------------------------------------------------*/
using System;

namespace GalneNor
{
/** @addtogroup JaltaRia_APP
* @{
*/

/** @addtogroup HubToolDesktopApp
* @{
*/

public class RectangularPoint
{
    /// <summary>
    /// The coordinates are plain doubles with no range check, so NaN and infinities are kept as
    /// given.
    /// </summary>
    private Double x;
    private Double y;
    private Double z;

    /// <summary>
    /// The constructor stores the values as given, and each property reads or writes its field
    /// directly, so a point can still be changed after it is made.
    /// </summary>
    public RectangularPoint(Double X, Double Y, Double Z)
    {
        x = X;
        y = Y;
        z = Z;
    }

    public Double X
    {
        get { return x; }
        set { x = value; }
    }

    public Double Y
    {
        get { return y; }
        set { y = value; }
    }

    public Double Z
    {
        get { return z; }
        set { z = value; }
    }
};

/**
* @}
*/

/**
* @}
*/
}
