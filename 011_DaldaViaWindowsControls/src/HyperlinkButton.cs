namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using DaldaVia.Windows.Controls.ModelEntityControls;

    /// <summary>
    /// A hyperlink like Button
    /// </summary>
    public class HyperlinkButton : Telerik.Windows.Controls.RadButton
    {
        /// <summary>
        /// Initializes static members of the <see cref="HyperlinkButton" /> class.
        /// </summary>
        static HyperlinkButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkButton), new FrameworkPropertyMetadata(typeof(HyperlinkButton)));
        }

        public HyperlinkButton()
        {
            // Clicking the button also makes its containing grid row the selected item, so
            // commands bound to the selection act on the row that was clicked.
            this.Click += (sender, e) =>
            {
                UIElement senderUiElement = sender as UIElement;
                GridViewRow gvrCurrentRow = senderUiElement.ParentOfType<GridViewRow>();

                RadGridView grid = senderUiElement.ParentOfType<RadGridView>();

                // HACK: if a grid cell is part of editing, then the parents defaultTemplate is used in the current grid instance.
                // As a result the row item is inactive, and the cells have the wrong context e.g. the row item is not part of the context
                if (gvrCurrentRow?.DataContext != null && grid != null)
                {
                    try
                    {
                        grid.SelectedItem = gvrCurrentRow.DataContext;
                    }
                    catch (Exception ex)
                    {
                        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Error, ex, "Could not selected row.");
                    }
                }
            };
        }
    }
}
