/*
 * Checks that a model's text form names a user entity with its prefix and is the same on every
 * call. It also checks that a long string round-trips through serialization, and that a value
 * written as object comes back as the same type.
 */
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    public class ObjectSerializerTests
    {
        [Fact]
        public void AModelIsWrittenAsText()
        {
            var model = new Model();
            var customer = new ModelEntity { Name = "Customer", InvariantFriendlyName = "Customer", Ownership = Ownership.User };
            customer.Properties.Add(new TextProperty { Name = "Name", InvariantFriendlyName = "Name", MaxStorageSize = 50 });
            model.Entities.Add(customer);

            var text = ObjectSerializer.ModelToText(model);

            // The entity owned by the user, Customer, appears as USR_Customer.
            Assert.Contains("\"USR_Customer\"", text);
            // Writing the same model twice gives the same text.
            Assert.Equal(text, ObjectSerializer.ModelToText(model));
        }

        [Fact]
        public void ALongStringThatWasSerializedIsReadBack()
        {
            var value = new string('x', 20000);

            // A string needs no known types, so the list is empty.
            var text = ObjectSerializer.Serialize(value, Enumerable.Empty<System.Type>());

            Assert.Equal(value, ObjectSerializer.Deserialize<string>(text, Enumerable.Empty<System.Type>()));
        }

        [Fact]
        public void AValueWrittenAsItsBaseTypeIsReadBackAsIt()
        {
            var text = ObjectSerializer.Serialize<object>(5, Enumerable.Empty<System.Type>());

            // The boxed 5 compares equal only if it comes back as an int, not as another numeric
            // type.
            Assert.Equal(5, ObjectSerializer.Deserialize<object>(text, Enumerable.Empty<System.Type>()));
        }
    }
}
