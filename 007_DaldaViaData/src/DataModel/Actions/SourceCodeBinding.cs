/*
 * Base for bindings whose code is script text. It stores the source and a description, and derived
 * bindings check the text through Verify. ModelAction.Validate calls Verify and treats any thrown
 * exception as invalid source code.
 */
using System;
using System.Runtime.Serialization;

using DaldaVia.Common;

using DaldaVia.Data.Security;
using System.ComponentModel;
using DaldaVia.Data.Scripting;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SourceCodeBinding : ModelActionBinding
    {
        #region Private members

        private string sourceCode;
        private string description;

        #endregion

        #region Public methods

        /// <summary>
        /// Set only by derived classes and never serialized. Changing it raises no property change.
        /// </summary>
        private string actionCall = null;
        [JsonIgnore]
        public string ActionCall
        {
            get
            {
                return this.actionCall;
            }
            protected set
            {
                if (this.actionCall != value)
                {
                    this.actionCall = value;
                }
            }
        }

        /// <summary>
        /// A public flag that is neither serialized nor announced by a change event.
        /// </summary>
        bool isVerified = false;
        [JsonIgnore]
        public bool IsVerified
        {
            get
            {
                return this.isVerified;
            }
            set
            {
                if (this.isVerified != value)
                {
                    this.isVerified = value;
                }
            }
        }

        [DataMember]
        [JsonProperty]
        public string Description
        {
            get { return this.description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Has DataMember but no JsonProperty, so under the class's Json opt-in it is not written.
        /// A change raises SourceCode, which the owning ModelAction re-raises as a Binding change.
        /// </summary>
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

        /// <summary>
        /// Kept for DataContract data only. ModelAction.Validate reads the signature embedded in
        /// SourceCode instead.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        [Obsolete("Signature is deprecated. Use embededded signatures instead.")]
        public byte[] Signature { get; set; }

        [DataMember]
        [JsonIgnore]
        [Obsolete("Thumbprint is deprecated. Use embededded signatures instead.")]
        public string Thumbprint { get; set; }

        #endregion

        #region Protcected Elements

        internal abstract void Verify(ExecutionInfo sourceCode);

        #endregion
    }
}
