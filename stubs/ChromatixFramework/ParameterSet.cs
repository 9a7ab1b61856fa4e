// Stand-in for the host tool's ChromatixFramework library, namespace ParameterSet.
using System.Windows.Controls;
using ChromatixCommon;

namespace ParameterSet
{
    /// <summary>Shows its parameters as a tree of names and values.</summary>
    public class ParameterTreeDataGrid : TreeView
    {
        private Parameter[] m_parameters;

        public Parameter[] Parameters
        {
            get { return m_parameters; }
            set
            {
                m_parameters = value;
                Items.Clear();
                foreach (Parameter parameter in value)
                    Items.Add(Item(parameter));
            }
        }

        private static TreeViewItem Item(Parameter parameter)
        {
            TreeViewItem item = new TreeViewItem { Header = parameter.Name + " = " + parameter.Value, IsExpanded = true };
            foreach (Parameter child in parameter.Children)
                item.Items.Add(Item(child));
            return item;
        }
    }
}
