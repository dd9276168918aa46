/*
 * Enables applying a SignalTrackerModel's configuration only when the command parameter is such a
 * model and its configuration has unsaved changes and no validation error. The actual apply is
 * delegated to the model.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.SignalTracker.Events
{
    /// <summary>
    /// 实现 ApplyConfigurationCommand 命令类
    /// </summary>
    [Export]
    public class ApplyConfigurationCommand:Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            var model = parameter as SignalTrackerModel;

            return model != null && model.Configuration.IsDirty && model.Configuration.Error == null;
        }

        /// <summary>
        /// 重写方法，执行应用配置信息命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            var model = parameter as SignalTrackerModel;

            // Relies on CanExecute having passed; a parameter of another type yields null here and
            // throws.
            model.ApplyConfiguration();
        }
    }
}
