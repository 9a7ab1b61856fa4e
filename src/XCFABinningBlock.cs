using System;
using System.Linq;
using ChromatixCommon;
using ChromatixFramework;
using System.Windows.Media;
using System.Windows.Threading;

namespace XCFABinning
{
    public class XCFABinningBlock : ISPBlockModule
    {       
        /// <summary>
        /// The view, block ID and affected parameter name "xcfabinning20" tie this module to the
        /// tuning data it edits. The model is created here once, for the lifetime of the block.
        /// </summary>
        public XCFABinningBlock()
        {
            string moduleName = "XCFABinning";
            string projectName = "XCFABinning";            
            string[] affectedParameters = {"xcfabinning20"};            
            ViewInfo[] views;

            string viewName = "XCFABinning";
            string viewLabel = "XCFABinning";
            ViewType subMenuType = ViewType.Normal;
            string subMenuLabel = "XCFABinning";
            ImageSource subMenuImage = null;
            bool isAffectedByColorimetry = true;
            bool isSnapshot = false;

            ImageDataFormat format = ImageDataFormat.YCC;
            ImageDataFormat referenceFormat = ImageDataFormat.YCC;

            //...create sub menu, if any, by switching from one chromatix config to another...
            views = new ViewInfo[] {
                new ViewInfo(viewName, viewLabel, subMenuType, subMenuImage, isAffectedByColorimetry, isSnapshot, subMenuLabel, true )                                
            };

            // These must agree with the bit depths reported by XCFABinning_201.
            InputBpp = 18;
            OutputBpp = 18;

            Setup(ModuleType.Image,
                moduleName,
                affectedParameters, ISPBlockID.xcfabinning_block, ISPBlockFunction.IMAGEDATA_CORRECTION, format, referenceFormat, 
                false, false, true, new XCFABinningModel(), views, projectName);
        }

        ~XCFABinningBlock()
        {
        }

        /// <summary>
        /// Initialize will be called when the module is selected.
        /// </summary>
        public override void Init()
        {
            // model.Init runs before any regions are registered, so region setup starts from an
            // initialised model.
            XCFABinningModel model = Model as XCFABinningModel;
            //load XCFABinning trigger region parameters
            model.Init();
            Parameter parameter = ModuleParameter;
            if (parameter != null)
            {
                Parameter[] regions = parameter.TriggerRegions;
                // Registers every trigger region. The last one registered becomes the current
                // selection until the session restore replaces it.
                foreach (Parameter region in regions)
                {
                    model.SetCurrentTriggerParameter(region);
                }
            }
            //restore session saved parameters and data
            if (model != null && model.Data != null)
                model.Data.RestoreSession(this.Service.ChromatixMain.Project, this.ModuleName);
            
            // Called last, so the base class sees regions and session data that are already in
            // place.
            base.Init();
        }

        public override void OnSessionSaved(ISessionService service)
        {
            (Model as XCFABinningModel).Data.SaveSession(service, this.ModuleName);
        }        

        public override bool CalibrateRegion(Parameter region, XMLValue calibrationData, IProgress progress)
        {
            bool result = false;

            try
            {
               
                XCFABinningModel XCFABinningModel = m_model as XCFABinningModel;
                
            }
            catch (Exception e)
            {
                progress.UpdateProgress("Exception: " + e.Message, IProgressMessageType.Error);
            }

            return result;
        }


        /// <summary>
        /// Every time you switch sub-menu within the same module, this
        /// function will be called
        /// </summary>
        /// <param name="index">index is given by the Views array you passed in the
        /// constructor. There is a single view, index 0.
        /// </param>
        /// <returns></returns>
        public override ChromatixView OnGetView(int index)
        {
            XCFABinningView view = null;
            // Only index 0 exists. Any other index returns null and leaves CallbackMask unchanged.
            switch (index)
            {
                case 0:
                    {
                        view = new XCFABinningView();
                        //...set the callback mask..
                        this.CallbackMask = 35u;
                    }
                    break;

                default:
                    break;
            }
            return view;
        }

    }
}
