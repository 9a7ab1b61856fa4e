// Stand-in for the host tool's ParameterControls library: controls that show a Parameter's value
// and write it back.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace ChromatixCommon
{
    internal static class ParameterBinding
    {
        /// <summary>Binds the property both ways to the parameter's Value, or unbinds it when there is none.</summary>
        public static void Bind(FrameworkElement control, DependencyProperty property, Parameter parameter, IValueConverter converter = null)
        {
            if (parameter == null)
                BindingOperations.ClearBinding(control, property);
            else
                control.SetBinding(property, new Binding(nameof(Parameter.Value)) { Source = parameter, Mode = BindingMode.TwoWay, Converter = converter });
        }
    }

    /// <summary>Checked while the value is not 0; checking writes 1, unchecking 0.</summary>
    public class ParameterCheckbox : CheckBox, IValueConverter
    {
        private Parameter m_parameter;

        public Parameter Parameter
        {
            get { return m_parameter; }
            set { m_parameter = value; ParameterBinding.Bind(this, IsCheckedProperty, value, this); }
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) => (double)value != 0;

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (bool?)value == true ? 1.0 : 0.0;
    }

    public class ParameterTextbox : TextBox
    {
        private Parameter m_parameter;

        public Parameter Parameter
        {
            get { return m_parameter; }
            set { m_parameter = value; ParameterBinding.Bind(this, TextProperty, value); }
        }
    }

    /// <summary>The value in a box beside a slider.</summary>
    public class ParameterUpDownSlider : DockPanel
    {
        private readonly TextBox m_text = new TextBox { Width = 80 };
        private readonly Slider m_slider = new Slider { Minimum = -4, Maximum = 4 };
        private Parameter m_parameter;

        public ParameterUpDownSlider()
        {
            SetDock(m_text, Dock.Left);
            Children.Add(m_text);
            Children.Add(m_slider);
        }

        public Parameter Parameter
        {
            get { return m_parameter; }
            set
            {
                m_parameter = value;
                ParameterBinding.Bind(m_text, TextBox.TextProperty, value);
                ParameterBinding.Bind(m_slider, RangeBase.ValueProperty, value);
            }
        }
    }
}
