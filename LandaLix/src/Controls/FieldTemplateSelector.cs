/*
 * Picks the WPF data template for each field item by its runtime model type, returning whichever
 * simple or overlay template was assigned to the two properties.
 */
using LandaLix.Models;
using System.Windows;
using System.Windows.Controls;

namespace LandaLix.Controls
{
    public class FieldTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SimpleFieldTemplate { get; set; }
        public DataTemplate OverlayFieldTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any other item type, including null, leaves this null, so no template is selected
            // for that item.
            DataTemplate template = null;

            if (item is LandaLix.Models.SimpleFieldModel)
                template = SimpleFieldTemplate;
            else if (item is LandaLix.Models.OverlayFieldModel)
                template = OverlayFieldTemplate;

            return template;
        }
    }
}
