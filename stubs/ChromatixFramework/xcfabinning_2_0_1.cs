// Stand-in for the host tool's ChromatixFramework library, namespace xcfabinning_2_0_1: the accessors
// for version 2.0.1 of the module's tuning data, which read and write the parameters' children.
using ChromatixCommon;

namespace xcfabinning_2_0_1
{
    /// <summary>One trigger region's values.</summary>
    public class xcfabinning20_rgn_dataTypeClass
    {
        public xcfabinning20_rgn_dataTypeClass(Parameter region)
        {
            Parameter = region;
        }

        public Parameter Parameter { get; }
        public Parameter rgbw_r_coeffParameter => Parameter.GetChild("rgbw_r_coeff");
        public Parameter rgbw_g_coeffParameter => Parameter.GetChild("rgbw_g_coeff");
        public Parameter rgbw_b_coeffParameter => Parameter.GetChild("rgbw_b_coeff");
        public Parameter rgbw_wg_gainParameter => Parameter.GetChild("rgbw_wg_gain");

        public float rgbw_r_coeff
        {
            get { return (float)rgbw_r_coeffParameter.Value; }
            set { rgbw_r_coeffParameter.Value = value; }
        }

        public float rgbw_g_coeff
        {
            get { return (float)rgbw_g_coeffParameter.Value; }
            set { rgbw_g_coeffParameter.Value = value; }
        }

        public float rgbw_b_coeff
        {
            get { return (float)rgbw_b_coeffParameter.Value; }
            set { rgbw_b_coeffParameter.Value = value; }
        }

        public float rgbw_wg_gain
        {
            get { return (float)rgbw_wg_gainParameter.Value; }
            set { rgbw_wg_gainParameter.Value = value; }
        }
    }

    /// <summary>The module-wide values.</summary>
    public class chromatix_xcfabinning20TypeClass
    {
        public chromatix_xcfabinning20TypeClass(Parameter module)
        {
            enable_section = new enable_sectionTypeClass(module.GetChild("enable_section"));
        }

        public enable_sectionTypeClass enable_section { get; }
    }

    public class enable_sectionTypeClass
    {
        private readonly Parameter m_section;

        public enable_sectionTypeClass(Parameter section)
        {
            m_section = section;
        }

        public Parameter rgbw_fusion_enParameter => m_section.GetChild("rgbw_fusion_en");

        public int rgbw_fusion_en
        {
            get { return (int)rgbw_fusion_enParameter.Value; }
            set { rgbw_fusion_enParameter.Value = value; }
        }
    }
}
