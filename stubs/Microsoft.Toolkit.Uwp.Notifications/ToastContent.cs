// Replacement of the toolkit's toast content builder: the parts the signal tracker uses, written out as toast XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public interface IToastBindingGenericChild
    {
        XElement ToXml();
    }

    public interface IToastButton
    {
        XElement ToXml();
    }

    public interface IToastInput
    {
        XElement ToXml();
    }

    public class ToastContent
    {
        public string Launch { get; set; }

        public ToastVisual Visual { get; set; }

        public ToastActionsCustom Actions { get; set; }

        public string GetContent()
        {
            var toast = new XElement("toast", Visual?.ToXml(), Actions?.ToXml());
            if (Launch != null)
            {
                toast.SetAttributeValue("launch", Launch);
            }

            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }

    public class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }

        internal XElement ToXml()
        {
            return new XElement("visual", BindingGeneric?.ToXml());
        }
    }

    public class ToastBindingGeneric
    {
        public IList<IToastBindingGenericChild> Children { get; } = new List<IToastBindingGenericChild>();

        internal XElement ToXml()
        {
            return new XElement("binding", new XAttribute("template", "ToastGeneric"), Children.Select(c => c.ToXml()));
        }
    }

    public class AdaptiveText : IToastBindingGenericChild
    {
        public string Text { get; set; }

        public XElement ToXml()
        {
            return new XElement("text", Text);
        }
    }

    public class ToastActionsCustom
    {
        public IList<IToastInput> Inputs { get; } = new List<IToastInput>();

        public IList<IToastButton> Buttons { get; } = new List<IToastButton>();

        internal XElement ToXml()
        {
            return new XElement("actions", Inputs.Select(i => i.ToXml()), Buttons.Select(b => b.ToXml()));
        }
    }

    public class ToastButton : IToastButton
    {
        public ToastButton(string content, string arguments)
        {
            Content = content;
            Arguments = arguments;
        }

        public string Content { get; }

        public string Arguments { get; }

        public XElement ToXml()
        {
            // Null content or arguments become empty attributes here, where the toolkit's
            // constructor throws ArgumentNullException.
            return new XElement("action", new XAttribute("content", Content ?? string.Empty), new XAttribute("arguments", Arguments ?? string.Empty));
        }
    }

    public class ToastTextBox : IToastInput
    {
        public ToastTextBox(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public string PlaceholderContent { get; set; }

        public XElement ToXml()
        {
            // A null id throws only here, when the XML is built, because XAttribute refuses a null
            // value; the toolkit's constructor throws at once.
            var input = new XElement("input", new XAttribute("id", Id), new XAttribute("type", "text"));
            if (PlaceholderContent != null)
            {
                input.SetAttributeValue("placeHolderContent", PlaceholderContent);
            }

            return input;
        }
    }
}
