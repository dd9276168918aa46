/*
 * Abstract base for bindings whose action is given as source code, holding the code, its
 * description, the call to make and a verified flag. Subclasses check the code through Verify and
 * record the call through the protected ActionCall setter. Only Description and SourceCode raise
 * change notifications.
 */
using System.Dynamic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SourceCodeBinding : ModelActionBinding
    {
        private string sourceCode;
        private string description;
        private string actionCall;
        private bool isVerified;


        abstract internal void Verify(DaldaVia.Data.Scripting.ExecutionInfo sourceCode);

        /// <summary>
        /// Kept out of both serializers, so it is not persisted and must be set again after
        /// loading.
        /// </summary>
        [JsonIgnore]
        public string ActionCall
        {
            get { return actionCall;  }
            protected set {
                if (actionCall != value)
                {
                    actionCall = value;
                }
            }
        }

        [JsonIgnore]
        public bool IsVerified
        {
            get { return isVerified; }
            set {
                if (isVerified != value)
                {
                    isVerified = value;
                }
            }
        }

        [DataMember]
        [JsonProperty]
        public string Description
        {
            get { return description; }
            set {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// Has no JsonProperty, so under opt-in JSON serialization only the data-contract
        /// serializer writes it.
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
                    OnPropertyChanged(nameof(SourceCode));
                }
            }
        }

        /// <summary>
        /// Still written by the data-contract serializer but left out of JSON.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        [System.Obsolete("Signature is deprecated. Use embededded signatures instead.")]
        public byte[] Signature { get; set; }

        [DataMember]
        [JsonIgnore]
        [System.Obsolete("Thumbprint is deprecated. Use embededded signatures instead.")]
        public string Thumbprint { get; set; }
    }

}
