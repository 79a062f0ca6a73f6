/*
 * Runs the filter on thirty made-up samples, each with one sample shared by both eyes and with the
 * gaze jumping after the fifteenth, and prints the type and interval of each eye movement the
 * filter reports. It stops early if the licence is refused.
 */
using System;
using Tobii.Ivt.import;
using Tobii.Ivt.Interface;

var configuration = new IvtConfiguration(60);
var filter = new TobiiIvtInterface(configuration, args[0], out bool licenseAccepted);
Console.WriteLine($"Licence accepted: {licenseAccepted}");

if (!licenseAccepted)
{
    Console.WriteLine("The licence was refused, so the filter does not run.");
    return 0;
}

filter.OnResult += movement => Console.WriteLine($"{movement.GetType().Name} {movement.Start} - {movement.Stop}");

for (var i = 0; i < 30; i++)
{
    var eye = new TobiiGazeDataEye
    {
        GazeOriginValidity = true,
        GazeOriginFromEyeTrackerMmXYZ = new Point3Df(0, 0, 600),
        GazePointValidity = true,
        GazePointFromEyeTrackerMmXYZ = new Point3Df(i < 15 ? 0 : 100, 0, 0),
        GazePointOnDisplayNormalizedXY = new Point2Df(i < 15 ? 0.5f : 0.8f, 0.5f),
    };
    // Integer microseconds in steps of 1/60 s: i = 1 gives 16666, and i = 15 gives 250000.
    var timestamp = i * 1000000L / 60;
    filter.AppendData(new TobiiGazeData
    {
        TimestampTrackerMicroSeconds = timestamp,
        TimestampSystemMicroSeconds = timestamp,
        Left = eye,
        Right = eye,
    });
}

filter.ExitFilter();
return 0;
