/*
 * Produces the two XAML snippets a grid cell uses for a file column: a read-only
 * FileContentControl for display and an editable one for editing. Both bind FileContent, FileName,
 * FileSize and MimeType two-way and the three Show flags one-way, each only when the cell names a
 * path for it. Both also copy the raw paths into the Expression attributes. The edit snippet adds
 * the size limit and the accepted MIME types and extensions. Defaults and bindings are formatted
 * by helper methods of the base builder.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Text;
    using System.Windows.Data;
    using DaldaVia.Data.DataModel.View;

    internal  class FilePropertyCellTemplateBuilder : CellTemplateBuilder
    {
        #region Fields

        /// <summary>
        /// Names the paths to bind and the edit-time limits; both template methods read it.
        /// </summary>
        private readonly FileCell fileCell;

        #endregion

        #region Ctors

        public FilePropertyCellTemplateBuilder(FileCell fileCell)
        {
            this.fileCell = fileCell;

            // Assigned once here for every cell this builder produces.
            this.HorizontalAlignment = "Center";
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Display template: IsReadOnly is fixed to True, so the control's change and clear
        /// commands do nothing here, and no size limit or accepted types are written.
        /// </summary>
        protected override string GetTemplateContent()
        {
            StringBuilder xamlStringBuilder = new StringBuilder();

            xamlStringBuilder.Append(
                "<mec:FileContentControl xmlns:mec=\"clr-namespace:DaldaVia.Windows.Controls.ModelEntityControls;assembly=DaldaVia.Windows.Controls\"");
            xamlStringBuilder.Append(BuildDefaultProperties());

            // Leaving out a binding keeps that control property at its registered default; for
            // example, FileName stays an empty string.
            if (!string.IsNullOrEmpty(this.fileCell.Content))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileContent", this.fileCell.Content, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileName))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileName", this.fileCell.FileName, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileSize))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileSize", this.fileCell.FileSize, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileMimeType))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("MimeType", this.fileCell.FileMimeType, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowFileName))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowFileName", this.fileCell.ShowFileName, BindingMode.OneWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowFileSize))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowFileSize", this.fileCell.ShowFileSize, BindingMode.OneWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowIcon))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowIcon", this.fileCell.ShowIcon, BindingMode.OneWay));
            }

            // Written unconditionally, with the path text inserted as it stands; an empty path
            // gives an empty attribute value.
            xamlStringBuilder.Append(String.Format(" ContentExpression=\"{0}\" ", this.fileCell.Content));
            xamlStringBuilder.Append(String.Format(" MimeTypeExpression=\"{0}\" ", this.fileCell.FileMimeType));
            xamlStringBuilder.Append(String.Format(" FileNameExpression=\"{0}\" ", this.fileCell.FileName));

            xamlStringBuilder.Append(BuildControlProperty("IsReadOnly", "True"));
            
            xamlStringBuilder.Append(" />");

            return xamlStringBuilder.ToString();
        }

        /// <summary>
        /// Edit template: the same bindings as the display template, plus IsReadOnly False, the
        /// size limit and the accepted types, so the control's load and clear commands can act.
        /// </summary>
        protected override string GetEditTemplateContent()
        {
            StringBuilder xamlStringBuilder = new StringBuilder();

            xamlStringBuilder.Append("<mec:FileContentControl xmlns:mec=\"clr-namespace:DaldaVia.Windows.Controls.ModelEntityControls;assembly=DaldaVia.Windows.Controls\" ");

            xamlStringBuilder.Append(BuildDefaultProperties());


            if (!string.IsNullOrEmpty(this.fileCell.Content))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileContent", this.fileCell.Content, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileName))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileName", this.fileCell.FileName, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileSize))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("FileSize", this.fileCell.FileSize, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.FileMimeType))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("MimeType", this.fileCell.FileMimeType, BindingMode.TwoWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowFileName))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowFileName", this.fileCell.ShowFileName, BindingMode.OneWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowFileSize))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowFileSize", this.fileCell.ShowFileSize, BindingMode.OneWay));
            }
            if (!string.IsNullOrEmpty(this.fileCell.ShowIcon))
            {
                xamlStringBuilder.Append(this.BuildControlProperty("ShowIcon", this.fileCell.ShowIcon, BindingMode.OneWay));
            }

            // Bound OneTime, so the limit is fixed when the control is created; a limit of 0 turns
            // off the control's size checks.
            xamlStringBuilder.Append(BuildControlProperty("MaxFileSizeInKB", fileCell.MaxFileSizeInKB.ToString(), BindingMode.OneTime));

            xamlStringBuilder.Append(BuildControlProperty("IsReadOnly", "False"));

            xamlStringBuilder.Append(String.Format(" ContentExpression=\"{0}\" ", this.fileCell.Content));
            xamlStringBuilder.Append(String.Format(" MimeTypeExpression=\"{0}\" ", this.fileCell.FileMimeType));
            xamlStringBuilder.Append(String.Format(" FileNameExpression=\"{0}\" ", this.fileCell.FileName));
            
            if (fileCell.AllowedMimeTypes != null)
            {
                // The list is joined with ";" and written as the Binding Source, with the
                // StringSplittingConverter resource and ";" as converter parameter. For example,
                // image/png and image/jpeg become Source=image/png;image/jpeg. That resource must
                // be in scope where the XAML is loaded.
                string allowedMimeTypes = String.Join(";", fileCell.AllowedMimeTypes);
                xamlStringBuilder.Append(" AcceptedMimeTypes=\"{Binding Source="+ allowedMimeTypes+", Converter={StaticResource StringSplittingConverter}, ConverterParameter=;}\"");
            }

            // Extensions are written the same way; when the cell has none, AcceptedExtensions
            // stays null and the control's dialog filter starts from ".*".
            if (fileCell.AllowedExtensions != null)
            {
                string allowedExtensions = String.Join(";", fileCell.AllowedExtensions);
                xamlStringBuilder.Append(" AcceptedExtensions=\"{Binding Source=" + allowedExtensions + ", Converter={StaticResource StringSplittingConverter}, ConverterParameter=;}\"");
            }

            xamlStringBuilder.Append("/>");

            return xamlStringBuilder.ToString();
        }

        #endregion
    }
}
