/*
 * Wraps one region's generated parameter class and the module's chromatix class for parameter
 * version 2.0.1, so region entries can read and write the RGBW coefficients, the white gain and
 * the RGBW fusion enable flag. Getters return the Parameter nodes themselves, setters write values
 * straight into the generated fields, and both bit depths are fixed at 18.
 */
using System;
using System.Windows;

using ChromatixCommon;
using ChromatixFramework;

using xcfabinning_2_0_1;


namespace XCFABinning
{
    internal class XCFABinning_201: ParameterBase
    {
        /// <summary>
        /// Built from the region parameter; holds the per-region coefficients and gain.
        /// </summary>
        private xcfabinning20_rgn_dataTypeClass m_rgn;
        /// <summary>
        /// Built from the module parameter; holds the enable section with the fusion flag.
        /// </summary>
        private chromatix_xcfabinning20TypeClass m_reserve;

        private int m_InputBpp;
        private int m_OutputBpp;


        #region constructors
        public XCFABinning_201(Parameter p, Parameter ModuleParameter)
        {
            m_rgn = new xcfabinning20_rgn_dataTypeClass(p);
            m_reserve = new chromatix_xcfabinning20TypeClass(ModuleParameter);

            // Same 18 bits that XCFABinningBlock sets for InputBpp and OutputBpp.
            m_InputBpp = 18;
            m_OutputBpp = 18;


        }
        #endregion constructors


        #region getter methods
        public int GetInputBpp()
        {
            return m_InputBpp;
        }
        public int GetOutputBpp()
        {
            return m_OutputBpp;
        }

        public Parameter GetRegionParameter()
        {
            return m_rgn.Parameter;
        }

        public Parameter GetRGBW_RCoeff()
        {
            return m_rgn.rgbw_r_coeffParameter;
        }
        public Parameter GetRGBW_GCoeff()
        {
            return m_rgn.rgbw_g_coeffParameter;
        }
        public Parameter GetRGBW_BCoeff()
        {
            return m_rgn.rgbw_b_coeffParameter;
        }
        public Parameter GetRGBW_WBGain()
        {
            return m_rgn.rgbw_wg_gainParameter;
        }

        public Parameter GetRGBWFusion_EnableParameter()
        {
            return m_reserve.enable_section.rgbw_fusion_enParameter;
        }

        public Int32 GetRGBWFusion_Value()
        {
            return m_reserve.enable_section.rgbw_fusion_en;
        }

        public void SetRGBWFusion_Enable(Int32 val)
        {
            m_reserve.enable_section.rgbw_fusion_en = val;
        }

        /// <summary>
        /// Values pass straight to the generated field with no range check here.
        /// </summary>
        public void SetRGBW_RCoeff(float val)
        {
            m_rgn.rgbw_r_coeff = val;
        }
        public void SetRGBW_GCoeff(float val)
        {
            m_rgn.rgbw_g_coeff = val;
        }
        public void SetRGBW_BCoeff(float val)
        {
            m_rgn.rgbw_b_coeff = val;
        }
        public void SetRGBW_WBGain(float val)
        {
            m_rgn.rgbw_wg_gain = val;
        }


        #endregion getter methods
    }
}
