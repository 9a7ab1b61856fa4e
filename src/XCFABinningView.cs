/*
 * WPF view for the XCFA binning module, working on an XCFABinningModel that it takes from Model in
 * OnCreate. OnCreate hooks the trigger-point editor and the trigger root's array-count event, and
 * Load collapses the detail column and remaps the module data IDs. Picking a trigger point selects
 * it in the model, binds the fusion, coefficient and gain controls to that region's parameters,
 * fills the gain and black-level text boxes, and initialises the simulator for that trigger. The
 * calibrate button averages each channel over the Macbeth rectangles, runs RGBW_Calibration and
 * writes the rounded results back. OnDestroy removes the event handlers that OnCreate added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using Microsoft.Win32;

using ChromatixCommon;
using ChromatixFramework;
using ParameterSet;
using RGBW_Calibration;

namespace XCFABinning
{
    public partial class XCFABinningView : ChromatixView
    {
        #region Private Members

        /// <summary>
        /// Assigned only in OnCreate; the click and text handlers use it without a null check, so
        /// they rely on OnCreate having run first.
        /// </summary>
        private XCFABinningModel m_model = null;

        #endregion

        public XCFABinningView()
        {
            InitializeComponent();
        }

        ~XCFABinningView()
        {
        }

        public override void OnCreate()
        {
            m_model = Model as XCFABinningModel;
            if (null != m_model.TriggerParameterRoot)
            {
                this.TriggerPointsEditor.Parameter = m_model.TriggerParameterRoot;
                this.TriggerPointsEditor.IsTuningMode = true;
                // Removing before adding keeps a single subscription if OnCreate runs more than
                // once; the same pattern guards the ArrayCountChanged hook.
                this.TriggerPointsEditor.ButtonClicked -= new TriggerPointsEditor.ParameterEventHandler(TriggerPointsEditor_ButtonClicked);
                this.TriggerPointsEditor.ButtonClicked += new TriggerPointsEditor.ParameterEventHandler(TriggerPointsEditor_ButtonClicked);

                m_model.TriggerParameterRoot.ArrayCountChanged -= new Parameter.ArrayCountChangedEventHandler(TriggerParameterRoot_ArrayCountChanged);
                m_model.TriggerParameterRoot.ArrayCountChanged += new Parameter.ArrayCountChangedEventHandler(TriggerParameterRoot_ArrayCountChanged);
            }
            // Runs whether or not a trigger root exists, so the detail column always starts
            // collapsed.
            Load();
        }

        public override void OnDestroy()
        {
            if (TriggerPointsEditor != null)
            {
                this.TriggerPointsEditor.ButtonClicked -= new TriggerPointsEditor.ParameterEventHandler(this.TriggerPointsEditor_ButtonClicked);
                // Clearing Parameter leaves the editor holding no reference to the model's trigger
                // tree.
                this.TriggerPointsEditor.Parameter = null;
            }
            if ((m_model != null) && (m_model.TriggerParameterRoot != null))
            {
                m_model.TriggerParameterRoot.ArrayCountChanged -= new Parameter.ArrayCountChangedEventHandler(this.TriggerParameterRoot_ArrayCountChanged);
            }
            base.OnDestroy();
        }
        
        public override void OnCreateRestorePoint(ChromatixCommon.IValueStore createPoint)
        {
            (Model as XCFABinningModel).Data.SaveSession(createPoint, Module.ModuleName);
        }

        /// <summary>
        /// Data is restored before ReMapModuleDataID so the remap works on the restored session;
        /// the column collapse goes through the dispatcher so the width change runs on the UI
        /// thread.
        /// </summary>
        public override void OnLoadRestorePoint(ChromatixCommon.IValueStore loadPoint)
        {
            (Model as XCFABinningModel).Data.RestoreSession(loadPoint, Module.ModuleName);

            (Model as XCFABinningModel).ReMapModuleDataID();

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Column2.Width = new GridLength(0);
            }));
        }

        public void RefreshUI()
        {

        }

        /// <summary>
        /// Collapses the detail column until a trigger point is chosen;
        /// TriggerPointsEditor_ButtonClicked sets it back to Auto.
        /// </summary>
        void Load()
        {
            this.Column2.Width = new GridLength(0);

            (Model as XCFABinningModel).ReMapModuleDataID();
        }

        void TriggerPointsEditor_ButtonClicked(object sender, ChromatixCommon.Parameter p)
        {
            // A null parameter is ignored, so the column stays hidden and no bindings change.
            if (p != null)
            {
                this.Column2.Width = GridLength.Auto;
                // The trigger is selected first; every later read in this handler goes through
                // m_model.Data.RegionData.
                this.m_model.SetCurrentTriggerParameter(p);

                this.parameterCheckboxFusion.Parameter = m_model.Data.RegionData.ParameterBase.GetRGBWFusion_EnableParameter();

                this.rparamcoeff.Parameter = m_model.Data.RegionData.ParameterBase.GetRGBW_RCoeff();
                this.gparamcoeff.Parameter = m_model.Data.RegionData.ParameterBase.GetRGBW_GCoeff();
                this.bparamcoeff.Parameter = m_model.Data.RegionData.ParameterBase.GetRGBW_BCoeff();
                this.ggain.Parameter = m_model.Data.RegionData.ParameterBase.GetRGBW_WBGain();
                this.ggain.IsReadOnly = false;

                // The o-prefixed boxes show the project scenario's white balance, while rgain,
                // bgain and ggain show the region's stored gains; wggain is always reset to 1.
                this.orgain.Text = Service.Session.CurrentProjectScenario.WB.R.ToString();
                this.obgain.Text = Service.Session.CurrentProjectScenario.WB.B.ToString();
                this.oggain.Text = Service.Session.CurrentProjectScenario.WB.G.ToString();

                this.rgain.Text = m_model.Data.RegionData.WBGainR.ToString();
                this.bgain.Text = m_model.Data.RegionData.WBGainB.ToString();
                this.ggain.Text = m_model.Data.RegionData.WBGainG.ToString();
                this.wggain.Text = "1";
                blevel.Text = Service.Session.CurrentProjectScenario.SensorData.Blacklevel.ToString();

                // DataContext is set after the controls receive their parameters; RefreshUI has an
                // empty body.
                BindingControls();
                RefreshUI();

                XCFABinningBlock ispmoduleblock = Module as XCFABinningBlock;
                // The simulator gets the trigger first and then the module.
                Module.Simulator.InitTriggers(ispmoduleblock, p);
                Module.Simulator.InitModule(ispmoduleblock);
            }

        }

        public void BindingControls()
        {
            this.DataContext = m_model.Data;
        }

        /// <summary>
        /// After a trigger is added or removed, module data is synced to the parameters and Load
        /// runs on the UI thread, collapsing the detail column again.
        /// </summary>
        void TriggerParameterRoot_ArrayCountChanged(object sender, ChromatixCommon.Parameter parameter, int index, bool add)
        {
            (Model as XCFABinningModel).SyncModuleDataToParameter();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Load();
            }));
        }

        #region Interface Implementations

        public override void OnSessionChanged(ISessionService session)
        {

        }

        #endregion

        #region Events
        private void buttonCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Each precondition (an image, Macbeth marks, an integer black level) shows a message
            // and returns before anything is changed.
            if (null == m_model.Data.RegionData.Image)
            {
                MessageBox.Show("Load image for simulation");
                return;
            }

            ChromatixCommon.ChromatixImage image = m_model.Data.RegionData.Image;
            ChromatixCommon.ChromatixImageData d = image.GetFirstChromatixImageData();
            Rect[] rects = d.Macbeth;
            if (null == d.Macbeth)
            {
                MessageBox.Show("Load macbeth marks on image");
                return;
            }
            int blackLevel;
            // The black level comes from the text box, not from RegionData.BlackLevel.
            if (!int.TryParse(blevel.Text, out blackLevel))
            {
                MessageBox.Show("Enter the black level as a whole number");
                return;
            }

            // The source bit depth is kept so the image can be converted back once the averages
            // are taken.
            int srcBpp = image.First.BPP;
            ChromatixCommon.SensorData sensor = (ChromatixCommon.SensorData)Module.Service.ChromatixMain?.GetCurrentSensor().Clone();
            //-----  using lightSetting parameters  -----//
            float g_light = Service.Session.CurrentProjectScenario.WB.R;
            float w_light = Service.Session.CurrentProjectScenario.WB.B;

            // The patch averages are measured at the sensor's bit depth; the block at 271 undoes
            // this conversion.
            if (srcBpp != sensor.BPP)
            {
                image.ConvertToBPP((ushort)sensor.BPP);
            }

            double[] rarray = new double[rects.Length];
            double[] garray = new double[rects.Length];
            double[] barray = new double[rects.Length];
            double[] warray = new double[rects.Length];


            int counter = 0;
            // Rectangles are read last to first, so the arrays hold them in reverse: with 24
            // marks, rarray[0] comes from rects[23] and rarray[23] from rects[0].
            for (int i = rects.Length - 1; i >= 0; i--)
            {
                ChromatixCommon.ImageProperties imgProps = new ChromatixCommon.ImageProperties(d, rects[i]);
                rarray[counter] = imgProps.RAverage;
                garray[counter] = imgProps.GAverage;
                barray[counter] = imgProps.BAverage;
                warray[counter] = imgProps.WAverage;
                counter++;
            }

            RGBW_Calibration.RGBW_Calibration rgbw_calibration = new RGBW_Calibration.RGBW_Calibration(
                                                                                                            rarray, 
                                                                                                            garray, 
                                                                                                            barray, 
                                                                                                            warray,
                                                                                                            blackLevel,
                                                                                                            g_light,
                                                                                                            w_light);
            rgbw_calibration.Calibrate();
            // Parameters get values rounded to three decimals, e.g. 1.23456 becomes 1.235; rows 0,
            // 1 and 2 of coefficient column 0 map to R, G and B.
            m_model.Data.RegionData.ParameterBase.SetRGBW_WBGain((float)Math.Round(rgbw_calibration.rgbw_wg_gain, 3));
            m_model.Data.RegionData.ParameterBase.SetRGBW_RCoeff((float)Math.Round(rgbw_calibration.rgbw_coeff[0, 0], 3));
            m_model.Data.RegionData.ParameterBase.SetRGBW_GCoeff((float)Math.Round(rgbw_calibration.rgbw_coeff[1, 0], 3));
            m_model.Data.RegionData.ParameterBase.SetRGBW_BCoeff((float)Math.Round(rgbw_calibration.rgbw_coeff[2, 0], 3));

            // The text boxes and the region's gains get the unrounded values, so they can differ
            // from the rounded parameter in the third decimal place.
            this.rgain.Text = rgbw_calibration.m_gainR.ToString();
            this.ggain.Text = rgbw_calibration.rgbw_wg_gain.ToString();
            this.bgain.Text = rgbw_calibration.m_gainB.ToString();

            m_model.Data.RegionData.WBGainR = (float)rgbw_calibration.m_gainR;
            // The G gain slot stores the W-G gain from the calibration.
            m_model.Data.RegionData.WBGainG = (float)rgbw_calibration.rgbw_wg_gain;
            m_model.Data.RegionData.WBGainB = (float)rgbw_calibration.m_gainB;
            this.wggain.Text = "1";

            if (srcBpp != sensor.BPP)
            {
                image.ConvertToBPP((ushort)srcBpp);
            }
            StatusManager.UpdateProgress("RGBW Calibration complete.");


        }

        #endregion

        private void buttonLoadImage_Click(object sender, RoutedEventArgs e)
        {
            // The file is loaded as RAW16 holding Raw10 data against the region parameter; a null
            // result leaves the current image in place.
            ChromatixImage chromatix_image = Service.ISP.loadImage(Module, ImageFileFormat.RAW16, ImageType.Raw10, m_model.Data.RegionData.RegionParameter, true, false);
            if (null != chromatix_image)
            {
                m_model.Data.RegionData.Image = chromatix_image;
                Service.ShowImage(Module, chromatix_image, ImageMarkerType.None, true);
            }
        }

        private void buttonSimulate_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_model.Data.RegionData.Image)
            {
                MessageBox.Show("Load image for simulation");
                return;
            }

            XCFABinningBlock ispmoduleblock = m_model.Module as XCFABinningBlock;

            // Runs the block's simulation on the region's image and parameter, with output shown.
            ispmoduleblock.SetupAndRunSimulation(m_model.Data.RegionData.Image, m_model.Data.RegionData.RegionParameter, showOutput: true);
        }

        private void buttonRegionData_Click(object sender, RoutedEventArgs e)
        {
            bool bWindowClosed = true;
            if (m_model.Data.RegionData.DataWindow != null)
            {
                // Reads Window's non-public IsDisposed through reflection to tell whether the
                // earlier data window was closed.
                PropertyInfo prop = typeof(Window).GetProperty("IsDisposed", BindingFlags.NonPublic | BindingFlags.Instance);
                bWindowClosed = (bool)prop.GetValue(m_model.Data.RegionData.DataWindow);
            }

            // A new 300 by 600 window is made only when none exists or the earlier one is closed;
            // an open window is left as it is.
            if (m_model.Data.RegionData.DataWindow == null || bWindowClosed)
            {
                Window w = new Window();
                m_model.Data.RegionData.DataWindow = w;
                ParameterTreeDataGrid p = new ParameterTreeDataGrid();
                p.Parameters = new Parameter[] { m_model.Data.RegionData.RegionParameter };
                w.Content = p;
                w.Width = 300;
                w.Height = 600;

                w.Show();
            }
        }


        private void blackLevel_Changed(object sender, RoutedEventArgs e)
        {
            int val;
            // Text that is not a whole number is ignored, so the last valid black level stays.
            if (int.TryParse(this.blevel.Text, out val))
            {
                m_model.Data.RegionData.BlackLevel = val;
            }
        }


        private void wgGain_Changed(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(this.ggain.Text, out val))
            {
                // The parameter takes the rounded value and WBGainG the raw one: "1.23456" gives
                // 1.235 and 1.23456.
                m_model.Data.RegionData.ParameterBase.SetRGBW_WBGain((float)Math.Round(val, 3));
                m_model.Data.RegionData.WBGainG = val;
            }
        }
        
        /// <summary>
        /// The R and B gain handlers update only the region's gain fields, not any ParameterBase
        /// parameter.
        /// </summary>
        private void rGain_Changed(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(this.rgain.Text, out val))
            {
                m_model.Data.RegionData.WBGainR = val;
            }
        }


        private void bGain_Changed(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(this.bgain.Text, out val))
            {
                m_model.Data.RegionData.WBGainB = val;
            }
        }

        /// <summary>
        /// The getter reads the stored fusion value, and the setter stores the value it is given.
        /// </summary>
        public bool UseRGBWFusion
        {
            get
            {
                if (m_model != null && m_model.Data.RegionData != null)
                {
                    // Any nonzero stored value reads as true; without a model or region data the
                    // getter returns false.
                    return Convert.ToBoolean(m_model.Data.RegionData.ParameterBase.GetRGBWFusion_Value());
                }
                return false;
            }
            set
            {
                if (m_model != null && m_model.Data.RegionData != null)
                {
                    // true is stored as 1 and false as 0; the value is dropped when there is no
                    // model or region data.
                    m_model.Data.RegionData.ParameterBase.SetRGBWFusion_Enable(Convert.ToInt32(value));
                }
            }
        }

        private void enable_Changed(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; when it has no value, Convert.ToInt32 receives null
            // and returns 0, so that state disables fusion.
            m_model.Data.RegionData.ParameterBase.SetRGBWFusion_Enable(Convert.ToInt32(parameterCheckboxFusion.IsChecked));
        }
    }
}
