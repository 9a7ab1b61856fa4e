// Stand-in for the host tool's ChromatixFramework library, namespace ChromatixFramework: the module,
// model and view base classes and the services that the host hands a module, with only the members
// that the module calls. Display and simulation are plain: they log through StatusManager.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using ChromatixCommon;
using Microsoft.Win32;

namespace ChromatixFramework
{
    public interface IChromatixModule
    {
    }

    public enum ModuleType { Image }

    public enum ISPBlockID { xcfabinning_block }

    public enum ISPBlockFunction { IMAGEDATA_CORRECTION }

    public enum ImageDataFormat { YCC }

    public enum ViewType { Normal }

    public class ViewInfo
    {
        public ViewInfo(string name, string label, ViewType type, ImageSource image, bool isAffectedByColorimetry,
                        bool isSnapshot, string subMenuLabel, bool option)
        {
        }
    }

    /// <summary>
    /// The base of an ISP block. The host hands it the service and its module parameter, whose
    /// Version the block reports.
    /// </summary>
    public abstract class ISPBlockModule : IChromatixModule
    {
        protected ChromatixModel m_model;

        public ChromatixModel Model => m_model;
        public string ModuleName { get; private set; }
        public Parameter ModuleParameter { get; set; }
        public ChromatixService Service { get; set; }
        public Simulator Simulator => Service.Simulator;
        public int InputBpp { get; set; }
        public int OutputBpp { get; set; }
        public uint CallbackMask { get; set; }

        /// <summary>Keeps the name and the model, whose Module becomes this block; the host's three
        /// switches are kept by none of the stand-ins.</summary>
        protected void Setup(ModuleType type, string moduleName, string[] affectedParameters, ISPBlockID id,
                             ISPBlockFunction function, ImageDataFormat format, ImageDataFormat referenceFormat,
                             bool option1, bool option2, bool option3, ChromatixModel model, ViewInfo[] views, string projectName)
        {
            ModuleName = moduleName;
            m_model = model;
            model.Module = this;
            model.OnCreate();
        }

        public virtual void Init()
        {
            StatusManager.Log(ModuleName + " initialised.");
        }

        public virtual void OnSessionSaved(ISessionService service)
        {
        }

        public virtual bool CalibrateRegion(Parameter region, XMLValue calibrationData, IProgress progress) => false;

        public virtual ChromatixView OnGetView(int index) => null;

        public UInt16 GetMajorVersion() => (UInt16)ModuleParameter.Version.Major;
        public UInt16 GetMinorVersion() => (UInt16)ModuleParameter.Version.Minor;
        public UInt16 GetPatchVersion() => (UInt16)ModuleParameter.Version.Build;

        public void SetupAndRunSimulation(ChromatixImage image, Parameter parameter, bool showOutput)
        {
            StatusManager.Log(ModuleName + ": simulating trigger region " + parameter.TriggerIndex + ".");
            if (showOutput)
                Service.ShowImage(this, image, ImageMarkerType.None, true);
        }
    }

    public abstract class ChromatixModel
    {
        public ISPBlockModule Module { get; set; }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void Init()
        {
        }
    }

    public class ChromatixView : UserControl
    {
        public ChromatixModel Model { get; set; }
        public ISPBlockModule Module { get; set; }
        public ChromatixService Service { get; set; }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnCreateRestorePoint(IValueStore createPoint)
        {
        }

        public virtual void OnLoadRestorePoint(IValueStore loadPoint)
        {
        }

        public virtual void OnSessionChanged(ISessionService session)
        {
        }
    }

    public interface ISessionService : IValueStore
    {
        ProjectScenario CurrentProjectScenario { get; }
    }

    /// <summary>The session: what is saved with it is kept in its own store.</summary>
    public class SessionService : ValueStore, ISessionService
    {
        public SessionService(ProjectScenario scenario)
        {
            CurrentProjectScenario = scenario;
        }

        public ProjectScenario CurrentProjectScenario { get; }
    }

    public class ProjectScenario
    {
        public WhiteBalance WB { get; } = new WhiteBalance();
        public SensorData SensorData { get; set; }
    }

    public class WhiteBalance
    {
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
    }

    /// <summary>What the host hands a module: its project, session, image loader, display and simulator.</summary>
    public class ChromatixService
    {
        public ChromatixMain ChromatixMain { get; set; }
        public ISessionService Session { get; set; }
        public ISPService ISP { get; } = new ISPService();
        public Simulator Simulator { get; } = new Simulator();

        public void ShowImage(ISPBlockModule module, ChromatixImage image, ImageMarkerType marker, bool show)
        {
            ChromatixImageData data = image.First;
            StatusManager.Log(module.ModuleName + ": showing a " + data.Width + "x" + data.Height + " image at " + data.BPP + " bits.");
        }
    }

    public class ChromatixMain
    {
        private readonly SensorData m_sensor;

        public ChromatixMain(IValueStore project, SensorData sensor)
        {
            Project = project;
            m_sensor = sensor;
        }

        public IValueStore Project { get; }

        public SensorData GetCurrentSensor() => m_sensor;
    }

    public class ISPService
    {
        /// <summary>Asks for an image file and reads it with ChromatixImage.Load; null when none is chosen.</summary>
        public ChromatixImage loadImage(ISPBlockModule module, ImageFileFormat format, ImageType type, Parameter region,
                                        bool option1, bool option2)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "RGBW images (*.rgbw)|*.rgbw" };
            return dialog.ShowDialog() == true ? ChromatixImage.Load(dialog.FileName) : null;
        }
    }

    public class Simulator
    {
        public void InitTriggers(ISPBlockModule module, Parameter trigger)
        {
            StatusManager.Log(module.ModuleName + ": simulator set to trigger region " + trigger.TriggerIndex + ".");
        }

        public void InitModule(ISPBlockModule module)
        {
            StatusManager.Log(module.ModuleName + ": simulator module set up.");
        }
    }
}
