/*
 * Generic holder that records whether a value was ever assigned.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    public class FunctionParameter<T>
    {
        private T value;
        private bool hasValue;

        public FunctionParameter()
        {

        }

        public FunctionParameter(T value)
        {
            Value = value;
        }

        public bool HasValue
        {
            get { return hasValue; }
        }

        public T Value
        {
            get
            {
                return value;
            }
            // Any assignment sets HasValue, even of null or default(T); the parameterless
            // constructor leaves it false.
            set
            {
                this.value = value;
                hasValue = true;
            }
        }
    }
}
