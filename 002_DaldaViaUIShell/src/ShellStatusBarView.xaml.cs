/*
 * Status-bar user control exported as one shared MEF part and bound to the shared view model from
 * its constructor. Once its template is applied, it can switch on unsynced-change evaluation and
 * schedule a first evaluation.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common.Converters;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using System.ServiceModel;
using System.Threading.Tasks;

namespace DaldaVia.UI.Shell
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShellStatusBarView : UserControl
    {
        private ShellStatusBarViewModel model = null;

        [ImportingConstructor]
        public ShellStatusBarView(ShellStatusBarViewModel model)
        {
            InitializeComponent();
            this.model = model;
            this.DataContext = model;
        }

        /// <summary>
        /// Each call that passes the suite-name check starts one more delayed evaluation task.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unsynced-change evaluation runs only when the suite name is exactly "daldavia".
            if (GlobalApplicationResources.ApplicationSuiteName == "daldavia")
            {
                if (model != null)
                {
                    model.EnableUnsyncedChangeEvaluation = true;
                }
                // The 15-second sleep is inside the started task, so the first unsynced-change
                // evaluation only happens that long after the template was applied.
                Task.Factory.StartNewWithCulture(() => {
                   System.Threading.Thread.Sleep(15000);
                   model.EvaluateUnsyncedChanges();
                });
            }
        }
    }

}
