/*
 * Collects three-axis samples as RectangularPoint values and derives per-axis statistics from the
 * whole collection. Add appends one point built from the first three elements of an int or double
 * array, and Clear empties the list. Every statistic property rescans the list on each read and
 * returns a new array ordered X, Y, Z. With no samples, Max, Min, Range, Average and
 * StandardDeviation throw InvalidOperationException from the LINQ calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalneNor
{
    public class SensorData
    {
        /// <summary>
        /// Public, so callers can add or remove points directly, and Count and the statistics see
        /// those changes.
        /// </summary>
        public List<RectangularPoint> sensorDataList;
        public SensorData()
        {
            sensorDataList = new List<RectangularPoint>();
        }
        public int Count
        {
            get { return sensorDataList.Count; }
        }
        public void Clear()
        {
            sensorDataList.Clear();
        }
        /// <summary>
        /// Reads indices 0 to 2 only: a shorter array throws IndexOutOfRangeException and extra
        /// elements are ignored. The double overload below behaves the same way.
        /// </summary>
        public void Add(int[] DataPoint)
        {
            RectangularPoint sensorPoint = new RectangularPoint(DataPoint[0], DataPoint[1], DataPoint[2]);
            sensorDataList.Add(sensorPoint);
        }
        public void Add(double[] DataPoint)
        {
            RectangularPoint sensorPoint = new RectangularPoint(DataPoint[0], DataPoint[1], DataPoint[2]);
            sensorDataList.Add(sensorPoint);
        }
        /// <summary>
        /// Each read builds a fresh array, so changing it leaves the stored points untouched.
        /// </summary>
        public double[] Max
        {
            get
            {
                double[] max = new double[3]
                {
                    sensorDataList.Max(point => point.X),
                    sensorDataList.Max(point => point.Y),
                    sensorDataList.Max(point => point.Z)
                };
                return max;
            }
        }
        public double[] Min
        {
            get
            {
                double[] min = new double[3]
                {
                    sensorDataList.Min(point => point.X),
                    sensorDataList.Min(point => point.Y),
                    sensorDataList.Min(point => point.Z)
                };
                return min;
            }
        }
        /// <summary>
        /// Max minus min per axis, so never negative; for example X samples 2 and -3 give 5.
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] range = new double[3]
                {
                    (Math.Abs(sensorDataList.Max(point => point.X) - sensorDataList.Min(point => point.X))),
                    (Math.Abs(sensorDataList.Max(point => point.Y) - sensorDataList.Min(point => point.Y))),
                    (Math.Abs(sensorDataList.Max(point => point.Z) - sensorDataList.Min(point => point.Z)))
                };
                return range;
            }
        }
        public double[] Average
        {
            get
            {
                double[] average = new double[3]
                {
                    sensorDataList.Average(point => point.X),
                    sensorDataList.Average(point => point.Y),
                    sensorDataList.Average(point => point.Z)
                };
                return average;
            }
        }
        /// <summary>
        /// Takes the square root of the mean squared deviation from the mean. For example, X
        /// samples of 1 and 3 give mean 2, sum 2 and result 1.
        /// </summary>
        public double[] StandardDeviation
        {
            get
            {
                // Read once into a local because Average is a property that rescans the list on
                // every access.
                double[] mean = this.Average;
                double[] standardDeviation = new double[3]
                {
                    sensorDataList.Sum(point=>(point.X-mean[0])*(point.X-mean[0])),
                    sensorDataList.Sum(point=>(point.Y-mean[1])*(point.Y-mean[1])),
                    sensorDataList.Sum(point=>(point.Z-mean[2])*(point.Z-mean[2]))
                };
                // Divides by Count rather than Count minus one, giving the population form.
                standardDeviation[0] = Math.Sqrt(standardDeviation[0] / Count);
                standardDeviation[1] = Math.Sqrt(standardDeviation[1] / Count);
                standardDeviation[2] = Math.Sqrt(standardDeviation[2] / Count);
                return standardDeviation;
            }
        }
    }
}
