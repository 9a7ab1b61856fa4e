/*
 * Declares what region data exposes: input and output bit depths, the region parameter, the RGBW
 * R, G and B coefficients, the white-balance gain and the fusion enable flag, as getters and
 * setters.
 */
using ChromatixCommon;
using ChromatixFramework;
using System.Windows;

namespace XCFABinning
{
    public interface ParameterBase
    {
        int GetInputBpp();

        int GetOutputBpp();

        Parameter GetRegionParameter();

        Parameter GetRGBW_RCoeff();
        Parameter GetRGBW_GCoeff();
        Parameter GetRGBW_BCoeff();
        void SetRGBW_RCoeff(float val);
        void SetRGBW_GCoeff(float val);
        void SetRGBW_BCoeff(float val);

        Parameter GetRGBW_WBGain();
        void SetRGBW_WBGain(float val);

        Parameter GetRGBWFusion_EnableParameter();
        void SetRGBWFusion_Enable(int val);
        int GetRGBWFusion_Value();
    }
}
