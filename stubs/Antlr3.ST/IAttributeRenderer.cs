// StringTemplate 3's renderer contract: turns an attribute value into template text, with or without a format name.
namespace Antlr3.ST
{
    public interface IAttributeRenderer
    {
        string ToString(object o);

        string ToString(object o, string formatName);
    }
}
