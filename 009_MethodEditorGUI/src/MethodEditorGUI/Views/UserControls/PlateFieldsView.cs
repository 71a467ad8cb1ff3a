using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Taldarix.Common;
using MethodEditorGUI.ViewModels;

namespace MethodEditorGUI.Views.UserControls
{
    /// <summary>
    /// The fields of a plate definition (DataContext: PlateViewModel): a text box for each tagged text
    /// property, labelled with its tag's name, and a check box for each choice flag; a field with an
    /// Is{Name}Visible flag shows only while the plate adapter makes it visible.
    /// </summary>
    public class PlateFieldsView : ScrollViewer
    {
        public PlateFieldsView()
        {
            var panel = new WrapPanel { Orientation = Orientation.Vertical };
            foreach (var property in typeof(PlateViewModel).GetProperties())
            {
                if (!property.CanWrite || property.Name == nameof(PlateViewModel.ChangesMade) || property.Name.StartsWith("Is") && property.Name.EndsWith("Visible"))
                    continue;
                FrameworkElement field;
                if (property.PropertyType == typeof(string) && TagLookup.GetTagName(property) != null)
                {
                    var tag = TagLookup.Singleton.GetTag(TagLookup.GetTagName(property));
                    var textBox = new TextBox { MinWidth = 80 };
                    textBox.SetBinding(TextBox.TextProperty, property.Name);
                    var row = new DockPanel { Margin = new Thickness(2) };
                    row.Children.Add(new TextBlock { Text = tag?.DisplayName ?? property.Name, Width = 220 });
                    row.Children.Add(textBox);
                    field = row;
                }
                else if (property.PropertyType == typeof(bool) && property.GetSetMethod() != null && !property.Name.StartsWith("Is") || property.Name == nameof(PlateViewModel.IsSingleBarcode))
                {
                    var checkBox = new CheckBox { Content = property.Name, Margin = new Thickness(2) };
                    checkBox.SetBinding(CheckBox.IsCheckedProperty, property.Name);
                    field = checkBox;
                }
                else
                {
                    continue;
                }
                var visibleFlag = "Is" + property.Name + "Visible";
                if (typeof(PlateViewModel).GetProperty(visibleFlag) != null)
                    field.SetBinding(VisibilityProperty, new Binding(visibleFlag) { Converter = new BooleanToVisibilityConverter() });
                panel.Children.Add(field);
            }
            Content = panel;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
