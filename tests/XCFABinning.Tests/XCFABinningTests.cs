/*
 * These tests check two things: the XCFABinning_201 accessors work on a hand-built module tree
 * with two trigger regions, and RGBW_Calibration reproduces a known linear W relation. The first
 * test writes through one region's accessor and reads through both, so a value placed in the wrong
 * region or in the shared flag shows up. The second test feeds exact, noise-free patch averages
 * and compares the fitted weights and derived gains with hand-computed values.
 */
using System;
using ChromatixCommon;
using XCFABinning;
using Xunit;

namespace XCFABinning.Tests
{
    public class XCFABinningTests
    {
        /// <summary>
        /// Each child starts at 0, so an untouched region reads back as four zeros.
        /// </summary>
        private static Parameter Region() =>
            new Parameter("xcfabinning20_rgn_data").Add(new Parameter("rgbw_r_coeff"), new Parameter("rgbw_g_coeff"),
                                                         new Parameter("rgbw_b_coeff"), new Parameter("rgbw_wg_gain"));

        [Fact]
        public void TuningARegionWritesItsOwnValuesAndTheModuleWideFusionFlag()
        {
            Parameter core = new Parameter("core");
            core.AddTriggerRegion(Region());
            core.AddTriggerRegion(Region());
            // The fusion flag sits once in enable_section, outside the regions, so both accessors
            // reach the same Parameter.
            Parameter module = new Parameter("chromatix_xcfabinning20") { Version = new Version(2, 0, 1) }
                .Add(new Parameter("enable_section").Add(new Parameter("rgbw_fusion_en")), core);
            // The module's TriggerRegions goes through its "core" child, so regions[0] and
            // regions[1] are the regions in the order they were added.
            Parameter[] regions = module.TriggerRegions;
            XCFABinning_201 first = new XCFABinning_201(regions[0], module);
            XCFABinning_201 second = new XCFABinning_201(regions[1], module);

            first.SetRGBW_RCoeff(0.5f);
            first.SetRGBW_GCoeff(1.25f);
            first.SetRGBW_BCoeff(0.75f);
            first.SetRGBW_WBGain(2f);
            first.SetRGBWFusion_Enable(1);

            // Assert.Same checks that the getters hand back the tree's own nodes, so values
            // written through them land in the tuning data itself.
            Assert.Same(regions[0], first.GetRegionParameter());
            Assert.Same(regions[0].GetChild("rgbw_r_coeff"), first.GetRGBW_RCoeff());
            Assert.Same(regions[0].GetChild("rgbw_g_coeff"), first.GetRGBW_GCoeff());
            Assert.Same(regions[0].GetChild("rgbw_b_coeff"), first.GetRGBW_BCoeff());
            Assert.Same(regions[0].GetChild("rgbw_wg_gain"), first.GetRGBW_WBGain());
            Assert.Equal(new[] { 0.5, 1.25, 0.75, 2 }, new[] { first.GetRGBW_RCoeff().Value, first.GetRGBW_GCoeff().Value,
                                                              first.GetRGBW_BCoeff().Value, first.GetRGBW_WBGain().Value });
            // The second region still reads 0, which shows that the setters on first changed only
            // regions[0].
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { second.GetRGBW_RCoeff().Value, second.GetRGBW_GCoeff().Value,
                                                         second.GetRGBW_BCoeff().Value, second.GetRGBW_WBGain().Value });
            // The flag is read through second but was set through first, which shows it is
            // module-wide.
            Assert.Equal(1, second.GetRGBWFusion_Value());
        }

        [Fact]
        public void CalibrationFitsWByRGBAndDerivesTheWhiteBalanceGains()
        {
            // w = 0.6 r + 1.1 g + 0.4 b over five patches, not all grey, each channel raised by a black level of 64.
            double[] r = { 100, 300, 50, 200, 400 };
            double[] g = { 200, 100, 250, 200, 150 };
            double[] b = { 50, 80, 300, 200, 120 };
            double[] w = new double[5];
            for (int i = 0; i < 5; i++)
            {
                // Adding 64 to w as well as to r, g and b means Calibrate's black-level
                // subtraction restores the exact relation.
                w[i] = 0.6 * r[i] + 1.1 * g[i] + 0.4 * b[i] + 64;
                r[i] += 64;
                g[i] += 64;
                b[i] += 64;
            }
            // Black level 64, R gain 2, B gain 1.25.
            RGBW_Calibration.RGBW_Calibration calibration = new RGBW_Calibration.RGBW_Calibration(r, g, b, w, 64, 2f, 1.25f);

            calibration.Calibrate();

            // Nine decimal places leave room for rounding in the determinant divisions.
            Assert.Equal(0.6, calibration.rgbw_coeff[0, 0], 9);
            Assert.Equal(1.1, calibration.rgbw_coeff[1, 0], 9);
            Assert.Equal(0.4, calibration.rgbw_coeff[2, 0], 9);
            // 0.6/2 + 1.1 + 0.4/1.25 = 0.3 + 1.1 + 0.32 = 1.72, so the expected R gain is 3.44 and
            // the expected B gain is 2.15.
            double wg = 0.6 / 2 + 1.1 + 0.4 / 1.25;
            Assert.Equal(wg, calibration.rgbw_wg_gain, 9);
            Assert.Equal(2 * wg, calibration.m_gainR, 9);
            Assert.Equal(1.25 * wg, calibration.m_gainB, 9);
        }
    }
}
