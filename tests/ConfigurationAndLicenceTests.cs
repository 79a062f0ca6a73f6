/*
 * Checks two guards: IvtConfiguration refuses a sampling frequency of zero or below with an
 * ArgumentException naming samplingFrequency, and a licence refused at construction is reported
 * through the out flag and then makes AppendData throw.
 */
using System;
using Tobii.Ivt.Interface;

namespace Tobii.Ivt.Tests
{
    public class ConfigurationAndLicenceTests
    {
        [Theory]
        [InlineData(0f)]
        [InlineData(-60f)]
        public void ConfigurationRefusesSamplingFrequencyThatIsNotPositive(float frequency)
        {
            var ex = Assert.Throws<ArgumentException>(() => new IvtConfiguration(frequency));
            Assert.Equal("samplingFrequency", ex.ParamName);
        }

        [Fact]
        public void RefusedLicenceIsReportedAndBlocksAppendData()
        {
            var ivt = new TobiiIvtInterface(new IvtConfiguration(60), "SOME-KEY", out var licenseResult);

            Assert.False(licenseResult);
            var ex = Assert.Throws<Exception>(() => ivt.AppendData(new TobiiGazeData()));
            Assert.Equal("License validation failed", ex.Message);
        }
    }
}
