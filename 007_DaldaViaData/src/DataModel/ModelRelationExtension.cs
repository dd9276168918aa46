/*
 * A XAML markup extension that copies its Name onto the TargetName of the Relation it is applied
 * to.
 */
using System;
using System.Windows.Markup;

namespace DaldaVia.Data.DataModel
{
    public class ModelRelationExtension : MarkupExtension
    {
        public string Name { get; set; }

        public ModelRelationExtension(string name)
        {
            Name = name;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Relation relation = (Relation)(serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget).TargetObject;
            relation.TargetName = Name;
            // Returning null makes null the value of the property that uses this extension.
            return null;
        }
    }
}
