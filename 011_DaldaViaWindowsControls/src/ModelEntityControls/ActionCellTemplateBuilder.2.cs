/*
 * Builds the XAML text of a hyperlink-button cell that runs the ExecuteActionCell command. The
 * command parameter is an ActionCellParameter that carries the cell's action name and entity
 * object. Editing returns the same markup, so the cell never switches to a separate editor.
 */
using System;
using System.Linq;
using System.Text;

using DaldaVia.Common.Localization;
using DaldaVia.Data.DataModel.Common;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class ActionCellTemplateBuilder : CellTemplateBuilder {
		private readonly ActionCell actionCell;

		public ActionCellTemplateBuilder(ActionCell actionCell) {
			this.actionCell = actionCell;
		}

		protected override string GetTemplateContent() {
			var stringBuilder = new StringBuilder();

			stringBuilder.Append("<controls:HyperlinkButton Command=\"command:DaldaViaCommands.ExecuteActionCell\"");
			stringBuilder.Append(this.BuildControlProperty("Content", this.actionCell.Content));

			// The hyperlink resource colour is applied only when the cell gives no Foreground
			// value of its own.
			if (string.IsNullOrEmpty(this.actionCell.Foreground)) {
				stringBuilder.Append(" Foreground=\"{StaticResource HyperlinkForegroundColor}\"");
			}

			// A null IsEnabled writes no attribute, so the button keeps its own default.
			if (this.actionCell.IsEnabled != null) {
				stringBuilder.Append(this.BuildControlProperty("IsEnabled", this.actionCell.IsEnabled.ToString()));
			}

			stringBuilder.Append(this.BuildDefaultProperties(false));

			// The start tag closes here, so every attribute must be appended above this point;
			// CommandParameter then uses property-element syntax.
			stringBuilder.Append(">");
			stringBuilder.Append("<controls:HyperlinkButton.CommandParameter>");
			stringBuilder.Append("<controls:ActionCellParameter");
			stringBuilder.Append(this.BuildControlProperty("ActionName", this.actionCell.Action));
			stringBuilder.Append(this.BuildControlProperty("EntityObject", this.actionCell.EntityObject));
			stringBuilder.Append(" />");
			stringBuilder.Append("</controls:HyperlinkButton.CommandParameter>");
			stringBuilder.Append("</controls:HyperlinkButton>");

			return stringBuilder.ToString();
		}

		protected override string GetEditTemplateContent() {
			return this.GetTemplateContent();
		}
	}
}
