/*
 * Restores a SignalTrackerModel's configuration to defaults and marks it dirty, so the apply
 * command becomes available to push the reset values.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.SignalTracker.Events
{
    /// <summary>
    /// 实现 ResetConfigurationCommand 命令类
    /// </summary>
    [Export]
    public class ResetConfigurationCommand : Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            return parameter as SignalTrackerModel != null;
        }

        /// <summary>
        /// 重写方法，执行重置配置信息命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            var model = parameter as SignalTrackerModel;

            model.ResetConfigurationToDefault();
            // Flagging the configuration dirty after the reset is what lets
            // ApplyConfigurationCommand's CanExecute pass, provided the configuration has no
            // error.
            model.Configuration.IsDirty = true;
        }
    }
}
