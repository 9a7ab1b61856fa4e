// Stand-in for the host tool's TriggerPointsEditor library: a button for each trigger region of its
// parameter, and buttons that add a trigger region (a copy of the last) and remove the last one.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ChromatixCommon
{
    public class TriggerPointsEditor : StackPanel
    {
        public delegate void ParameterEventHandler(object sender, Parameter p);

        public event ParameterEventHandler ButtonClicked;

        private Parameter m_parameter;

        public bool IsTuningMode { get; set; }

        public Parameter Parameter
        {
            get { return m_parameter; }
            set
            {
                if (m_parameter != null)
                    m_parameter.ArrayCountChanged -= Rebuild;
                m_parameter = value;
                if (m_parameter != null)
                    m_parameter.ArrayCountChanged += Rebuild;
                Rebuild(this, null, 0, false);
            }
        }

        private void Rebuild(object sender, Parameter parameter, int index, bool add)
        {
            Children.Clear();
            if (m_parameter == null)
                return;
            Parameter[] regions = m_parameter.TriggerRegions;
            foreach (Parameter region in regions)
                AddButton("Trigger region " + region.TriggerIndex, true, () => ButtonClicked?.Invoke(this, region));
            AddButton("Add trigger region", regions.Length > 0, () => m_parameter.AddTriggerRegion(regions.Last().Clone()));
            AddButton("Remove trigger region", regions.Length > 1, () => m_parameter.RemoveTriggerRegion(regions.Length - 1));
        }

        private void AddButton(string label, bool enabled, Action click)
        {
            Button button = new Button { Content = label, IsEnabled = enabled, Margin = new Thickness(2) };
            button.Click += (sender, e) => click();
            Children.Add(button);
        }
    }
}
