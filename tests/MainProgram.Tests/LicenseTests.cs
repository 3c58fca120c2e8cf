using System;
using Xunit;
using RobViewLicense = DRAVEVIO.Robotics.Paint.RobView.License.License;

namespace MainProgram.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void RunsUnlicensedWithoutPremiumOrTrial()
        {
            RobViewLicense license = RobViewLicense.Current;
            license.CheckEvaluationLicense();

            Assert.False(license.CheckForPremiumLicense(false));
            Assert.False(license.IsTrial());
            Assert.Equal(0, license.EvaluationDaysLeft);
            Assert.Equal("Unlicensed", license.Description);
            Assert.Contains("no license", license.Status);
        }

        [Fact]
        public void EvaluationDaysCountDownToZeroAndNeverBelow()
        {
            DateTime today = new DateTime(2024, 3, 10);
            Assert.Equal(7, RobViewLicense.DaysLeft(new DateTime(2024, 3, 17, 8, 0, 0), today.AddHours(20)));
            Assert.Equal(0, RobViewLicense.DaysLeft(today, today));
            Assert.Equal(0, RobViewLicense.DaysLeft(today.AddDays(-30), today));
        }
    }
}
