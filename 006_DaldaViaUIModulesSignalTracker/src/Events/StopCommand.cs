/*
 * Stops tracking on a SignalTrackerModel and is enabled only while the model reports Running, so
 * for a given model at most one of StartCommand and StopCommand is enabled.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Regions;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.SignalTracker.Events
{
    /// <summary>
    /// 实现 StopCommand 命令类
    /// </summary>
    [Export]
    public class StopCommand:Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            if (parameter != null)
            {
                var model = parameter as SignalTrackerModel;
                if (model != null)
                    return model.Running;
            }

            // A null parameter, or one that is not a SignalTrackerModel, returns false.
            return false;
        }

        /// <summary>
        /// 重写方法，执行停止命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            // The check is repeated so Execute does nothing for a null or wrong parameter, unlike
            // ApplyConfigurationCommand and ResetConfigurationCommand, which cast and call
            // directly.
            if (parameter != null)
            {
                var model = parameter as SignalTrackerModel;
                if (model != null)
                    model.Stop();
            }
        }
    }
}
