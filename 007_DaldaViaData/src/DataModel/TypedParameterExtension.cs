 /*
  * As a XAML markup extension, writes its Name into the ModelEntityName of the TypedParameter it
  * is applied to and supplies null as the property value.
  */
 using System;
 using System.Windows.Markup;

 namespace DaldaVia.Data.DataModel
 {
     public class TypedParameterExtension : MarkupExtension
     {
         public TypedParameterExtension(string name)
         {
             Name = name;
         }

         public string Name { get; set; }

         public override object ProvideValue(IServiceProvider serviceProvider)
         {
             ((Actions.TypedParameter)(serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)
                 .TargetObject).ModelEntityName = Name;

             return null;
         }
     }   
 }
