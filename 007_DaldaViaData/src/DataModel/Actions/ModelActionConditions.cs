/*
 * Holds two condition helpers. The XAML markup extension writes its Name into the ModelEntityName
 * of the ModelEntityTypeCondition it is applied to and supplies null as the value.
 * IronPythonCondition stores source code, raises change notifications for it and copies itself via
 * Clone. Its GetStatus returns Disabled whatever the source is, so a ModelAction holding it
 * reports Disabled unless the permission check fails or another condition is NotValid.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Markup;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using DaldaVia.Data.QueryLanguage.Ast;
using DaldaVia.Data.Scripting;

namespace DaldaVia.Data.DataModel.Actions
{
    public class ModelEntityTypeConditionExtension : MarkupExtension
    {
        public string Name { get; set; }
        public ModelEntityTypeConditionExtension(string name) 
        { 
            this.Name = name; 
        }
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // The extension must target a ModelEntityTypeCondition, because any other target
            // object fails this cast.
            var nameProperty = (ModelEntityTypeCondition)target.TargetObject;
            nameProperty.ModelEntityName = Name;
            return null;
        }
    }

    [DataContract]
	public class IronPythonCondition : Condition
	{
        private String sourceCode;

        public IronPythonCondition()
        {
        }

        [DataMember]
        public String SourceCode
        {
            get 
            { 
                return this.sourceCode; 
            }
            set 
            { 
                if (this.sourceCode != value)
                {
                    this.sourceCode = value;
                    OnPropertyChanged("SourceCode");
                }
            }
        }

        public override Condition Clone()
        {
            return new IronPythonCondition
            {
                Name = this.Name,
                SourceCode = this.SourceCode
            };
        }

        protected internal override Status GetStatus(ModelActionContext context)
        {
            return Status.Disabled;
        }
    }
}
