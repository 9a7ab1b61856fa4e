using System;

namespace RGBW_Calibration
{
    /// <summary>
    /// Fits the W channel of an RGBW sensor by its R, G and B channels over the patches of a colour
    /// chart, and derives the gains that bring R, G and B to W's level under the chart's light.
    /// </summary>
    public class RGBW_Calibration
    {
        private double[] m_r;
        private double[] m_g;
        private double[] m_b;
        private double[] m_w;
        private int m_blackLevel;
        private float m_rGain;
        private float m_bGain;

        /// <summary>R, G and B weights of W: w = R·r + G·g + B·b.</summary>
        public double[,] rgbw_coeff = new double[3, 1];
        /// <summary>W over G for a grey that the light's gains balance.</summary>
        public double rgbw_wg_gain;
        public double m_gainR;
        public double m_gainB;

        /// <summary>
        /// r, g, b and w are the channel averages of each patch; rGain and bGain are the light's R and
        /// B white-balance gains.
        /// </summary>
        public RGBW_Calibration(double[] r, double[] g, double[] b, double[] w, int blackLevel, float rGain, float bGain)
        {
            m_r = r;
            m_g = g;
            m_b = b;
            m_w = w;
            m_blackLevel = blackLevel;
            m_rGain = rGain;
            m_bGain = bGain;
        }

        public void Calibrate()
        {
            // Least squares over all patches, black level removed: solve (X'X) c = X'w, X's rows
            // being each patch's r, g and b.
            double[,] xx = new double[3, 3];
            double[] xw = new double[3];
            for (int k = 0; k < m_w.Length; k++)
            {
                double[] x = { m_r[k] - m_blackLevel, m_g[k] - m_blackLevel, m_b[k] - m_blackLevel };
                double w = m_w[k] - m_blackLevel;
                for (int i = 0; i < 3; i++)
                {
                    xw[i] += x[i] * w;
                    for (int j = 0; j < 3; j++)
                        xx[i, j] += x[i] * x[j];
                }
            }

            // Cramer's rule: coefficient i is det(X'X with column i replaced by X'w) / det(X'X).
            double det = Determinant(xx);
            for (int i = 0; i < 3; i++)
            {
                double[,] xi = (double[,])xx.Clone();
                for (int j = 0; j < 3; j++)
                    xi[j, i] = xw[j];
                rgbw_coeff[i, 0] = Determinant(xi) / det;
            }

            // A grey balanced by the light's gains has r = g / rGain and b = g / bGain.
            rgbw_wg_gain = rgbw_coeff[0, 0] / m_rGain + rgbw_coeff[1, 0] + rgbw_coeff[2, 0] / m_bGain;
            m_gainR = m_rGain * rgbw_wg_gain;
            m_gainB = m_bGain * rgbw_wg_gain;
        }

        private static double Determinant(double[,] m)
        {
            return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                 - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                 + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        }
    }
}
