/*
 * Holds a Python condition's source as a serialized property that raises a change notification
 * only when the text actually changes. GetStatus always reports Disabled whatever the source or
 * context, and Clone copies only Name and SourceCode.
 */
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    public class IronPythonCondition : Condition
    {
        string sourceCode;

        public IronPythonCondition() { }
        
        [DataMember]
        public string SourceCode
        {
            get { return sourceCode; }
            set
            {
                if (sourceCode != value)
                {
                    sourceCode = value;
                    OnPropertyChanged("SourceCode");
                }
            }
        }

        public override Condition Clone()
        {
            return new IronPythonCondition()
            {
                Name = Name,
                SourceCode = SourceCode
            };
        }

        protected internal override Status GetStatus(ModelActionContext context)
        {
            // The source is never evaluated here, so every context gets the same result.
            return Status.Disabled;
        }
    }
}
