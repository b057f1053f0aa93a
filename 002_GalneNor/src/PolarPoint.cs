/*
********************************************************************************
*
* @file        PolarPoint.cs
* @brief       Class to handle polar points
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

public class PolarPoint
{
    /// <summary>
    /// Holds a point as three mutable doubles, r, theta and phi, which are set by either
    /// constructor and then read or overwritten through matching properties with no range checks or
    /// normalisation.
    /// </summary>
    private Double r;
    private Double theta;
    private Double phi;

    public PolarPoint(Double R, Double Theta, Double Phi)
    {
        r = R;
        theta = Theta;
        phi = Phi;
    }

    /// <summary>
    /// Two-argument form: phi is fixed at 0, so Phi reads as zero rather than an unset value.
    /// </summary>
    public PolarPoint(Double R, Double Theta)
    {
        r = R;
        theta = Theta;
        phi = 0;
    }

    public Double R
    {
        get { return r; }
        set { r = value; }
    }

    public Double Theta
    {
        get { return theta; }
        set { theta = value; }
    }

    /// <summary>
    /// Nothing records which constructor built the point, so setting Phi later is allowed either
    /// way.
    /// </summary>
    public Double Phi
    {
        get { return phi; }
        set { phi = value; }
    }
};

/**
* @}
*/

/**
* @}
*/
}
