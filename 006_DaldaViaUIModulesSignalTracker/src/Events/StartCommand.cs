/*
 * Starts tracking on a SignalTrackerModel and is enabled only while that model is not running, the
 * mirror image of StopCommand.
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
    /// 实现 StartCommand 命令类
    /// </summary>
    [Export]
    public class StartCommand:Command
    {
        /// <summary>
        /// 重写方法，判断命令是否可以执行。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            // The as-cast also covers the null check, and any parameter that is not a
            // SignalTrackerModel falls through to false.
            if (parameter != null)
            {
                var model = parameter as SignalTrackerModel;
                if (model != null)
                    return !model.Running;
            }

            // For example, a null parameter or a manager view model object returns false here and
            // keeps the command disabled.
            return false;
        }

        /// <summary>
        /// 重写方法，执行开始命令。
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            // Execute repeats the type check instead of trusting CanExecute, so a wrong or null
            // parameter does nothing rather than throwing.
            if (parameter != null)
            {
                var model = parameter as SignalTrackerModel;
                if (model != null)
                    model.Start();
            }
        }
    }
}
