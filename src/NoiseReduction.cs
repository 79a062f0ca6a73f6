/*
 * Selects the optional low-pass filter the interface applies after eye combining.
 */
namespace Tobii.Ivt
{   
    public enum NoiseReduction { MovingMedian, MovingAverage, None}; 
 
}
