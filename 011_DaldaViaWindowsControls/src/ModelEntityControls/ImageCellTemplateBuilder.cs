/*
 * Builds the XAML for an Image cell. The image source comes from a named resource resolved through
 * FindResourceConverter if one is set, otherwise from a URI, and it is left out if neither is set.
 * The optional width, height and tooltip are added only when present, and Stretch defaults to
 * None. The edit template is the same as the display template, so the image is never editable.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Converters;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    class ImageCellTemplateBuilder : CellTemplateBuilder
    {
        private ImageCell imageCell;

        public ImageCellTemplateBuilder(ImageCell imageCell)
        {
            this.imageCell = imageCell;
            // Center alignment is set on the builder in the constructor, before any template
            // content is generated.
            this.HorizontalAlignment = "Center";
        }

        protected override string GetTemplateContent()
        {
            var content = new StringBuilder();

            content.Append("<Image");

            content.Append(BuildDefaultProperties(false));

            // A static resource takes priority over Uri when both are set.
            if (!String.IsNullOrEmpty(imageCell.StaticResource))
            {
                // The resource name is encoded before being placed inside the single-quoted
                // ConverterParameter, so characters in the name do not break the markup extension.
                var encodedParameter = FindResourceConverter.EncodeExpressionParameterString(imageCell.StaticResource);
                // Doubled braces are String.Format escapes that produce literal braces in the
                // binding expression.
                content.Append(BuildControlProperty("Source", String.Format("{{Binding Path=Me, Converter={{StaticResource FindResourceConverter}}, ConverterParameter='{0}'}}", encodedParameter)));
            }
            else if (!String.IsNullOrEmpty(imageCell.Uri))
            {
                content.Append(BuildControlProperty("Source", imageCell.Uri));
            }

            if (imageCell.ImageWidth.HasValue)
            {
                content.Append(BuildControlProperty("Width", imageCell.ImageWidth.Value.ToString()));
            }

            if (imageCell.ImageHeight.HasValue)
            {
                content.Append(BuildControlProperty("Height",imageCell.ImageHeight.Value.ToString()));
            }

            if (!string.IsNullOrEmpty(imageCell.Stretch))
            {
                content.Append(BuildControlProperty("Stretch", imageCell.Stretch));
            }
            else
            {
                // Without an explicit Stretch the image is shown at its natural size.
                content.Append(BuildControlProperty("Stretch", "None"));
            }

            if (!String.IsNullOrEmpty(imageCell.Tooltip))
            {
                content.Append(BuildControlProperty("ToolTip", imageCell.Tooltip));
            }

            content.Append(" />");

            return content.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            // Reuses the display markup, so editing a row shows the same read-only image.
            return GetTemplateContent();
        }
    }
}
