/*
 * Adds a way to tell bound controls to re-query CanExecute.
 */
using System.Windows.Input;

namespace Platform.Behaviors
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
