// The start: a short host that does the tuning tool's part and no more. It builds the module's
// tuning data and the stand-in services from stubs/, loads the module through EntryPoint, shows its
// view, and offers the host's actions: save the session, create and load a restore point, and
// reload the module. chart.rgbw is an RGBW chart with its 24 Macbeth marks for Load Image.
using System;
using System.Windows;
using System.Windows.Controls;
using ChromatixCommon;
using ChromatixFramework;
using XCFABinning;

namespace XCFABinningHost
{
    public static class Program
    {
        private static readonly SensorData s_sensor = new SensorData { BPP = 12, Blacklevel = 256 };
        private static readonly SessionService s_session = new SessionService(
            new ProjectScenario { WB = { R = 1.9f, G = 1f, B = 1.6f }, SensorData = s_sensor });
        private static readonly ChromatixService s_service = new ChromatixService
        {
            ChromatixMain = new ChromatixMain(s_session, s_sensor),
            Session = s_session
        };
        private static readonly Parameter s_moduleParameter = TuningData();
        private static readonly ValueStore s_restorePoint = new ValueStore();
        private static readonly ContentControl s_viewHost = new ContentControl();
        private static ISPBlockModule s_block;
        private static ChromatixView s_view;

        [STAThread]
        public static void Main()
        {
            TextBox log = new TextBox { Height = 150, IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StatusManager.MessageLogged += message => { log.AppendText(message + Environment.NewLine); log.ScrollToEnd(); };

            WrapPanel actions = new WrapPanel();
            AddAction(actions, "Save Session", () => s_block.OnSessionSaved(s_session));
            AddAction(actions, "Create Restore Point", () => s_view.OnCreateRestorePoint(s_restorePoint));
            AddAction(actions, "Load Restore Point", () => s_view.OnLoadRestorePoint(s_restorePoint));
            AddAction(actions, "Reload Module", LoadModule);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(actions, Dock.Top);
            DockPanel.SetDock(log, Dock.Bottom);
            root.Children.Add(actions);
            root.Children.Add(log);
            root.Children.Add(s_viewHost);

            Application application = new Application();
            LoadModule();
            application.Run(new Window { Title = "XCFABinning", Content = root, Width = 900, Height = 750 });
        }

        /// <summary>
        /// The module parameter of xcfabinning20 at version 2.0.1: the fusion flag in its enable
        /// section, and two trigger regions in its core parameter.
        /// </summary>
        private static Parameter TuningData()
        {
            Parameter core = new Parameter("core");
            for (int i = 0; i < 2; i++)
            {
                core.AddTriggerRegion(new Parameter("xcfabinning20_rgn_data").Add(
                    new Parameter("rgbw_r_coeff", 0.3), new Parameter("rgbw_g_coeff", 1), new Parameter("rgbw_b_coeff", 0.3),
                    new Parameter("rgbw_wg_gain", 1)));
            }
            return new Parameter("xcfabinning20") { Version = new Version(2, 0, 1) }
                .Add(new Parameter("enable_section").Add(new Parameter("rgbw_fusion_en", 1)), core);
        }

        /// <summary>
        /// Loads the module as the tool does; Init restores what the session saved.
        /// </summary>
        private static void LoadModule()
        {
            s_view?.OnDestroy();
            s_block = (ISPBlockModule)new EntryPoint().GetModule();
            s_block.Service = s_service;
            s_block.ModuleParameter = s_moduleParameter;
            s_block.Init();

            s_view = s_block.OnGetView(0);
            s_view.Model = s_block.Model;
            s_view.Module = s_block;
            s_view.Service = s_service;
            s_view.OnCreate();
            s_viewHost.Content = s_view;
        }

        private static void AddAction(Panel panel, string label, Action action)
        {
            Button button = new Button { Content = label, Margin = new Thickness(2) };
            button.Click += (sender, e) => action();
            panel.Children.Add(button);
        }
    }
}
