/*
 * A XAML markup extension that sets the ModelEntityName of the ModelEntityTypeCondition it is used
 * on.
 */
using System;
using System.Windows.Markup;

namespace DaldaVia.Data.DataModel.Actions
{
    public class ModelEntityTypeConditionExtension : MarkupExtension
    {
        public ModelEntityTypeConditionExtension(string name)
        {
            this.Name = name;
        }
        public string Name { get; set; }

        /// <summary>
        /// The target object must be a ModelEntityTypeCondition, or the cast throws. The returned
        /// null is the value the target property receives.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ((ModelEntityTypeCondition)((serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget).TargetObject)).ModelEntityName = this.Name;
            return null;
        }
    }
}
