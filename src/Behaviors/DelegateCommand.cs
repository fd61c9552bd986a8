/*
 * Wraps a parameterless action and an optional predicate as an ICommand; the command parameter is
 * ignored by both. Callers invoke RaiseCanExecuteChanged after the predicate's inputs change, so
 * bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Platform.Behaviors
{
    public class DelegateCommand : IDelegateCommand
    {
        private readonly Action _ExecuteMethod;

        private readonly Func<bool> _CanExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, null)
        {

        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            // Throws only when both delegates are null, so a command built with a predicate alone
            // is accepted and Execute then does nothing.
            if (executeMethod == null && canExecuteMethod == null)
                throw new ArgumentNullException("executeMethod");

            this._ExecuteMethod = executeMethod;
            this._CanExecuteMethod = canExecuteMethod;
        }

        bool ICommand.CanExecute(object parameter)
        {            
            // With no predicate the command is always enabled.
            if (_CanExecuteMethod == null)
                return true;

            return this._CanExecuteMethod();
        }

        void ICommand.Execute(object parameter)
        {
            this._ExecuteMethod?.Invoke();
        }

        /// <summary>
        /// Subscribers are held in this field directly, so they are notified only when
        /// RaiseCanExecuteChanged is called.
        /// </summary>
        private EventHandler _CanExecuteChangedHandlers;
        event EventHandler ICommand.CanExecuteChanged
        {
            add { this._CanExecuteChangedHandlers += value; }
            remove { this._CanExecuteChangedHandlers -= value; }
        }

        public void RaiseCanExecuteChanged()
        {
            this._CanExecuteChangedHandlers?.Invoke(this, EventArgs.Empty);
        }
    }
}
