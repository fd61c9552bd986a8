/*
 * Generic form of the parameterless command: the command parameter is cast to T and passed to both
 * the action and the optional predicate. Enablement changes reach subscribers only through
 * RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Platform.Behaviors
{
    public class DelegateCommand<T> : IDelegateCommand
    {
        private readonly Action<T> _ExecuteMethod;

        private readonly Func<T, bool> _CanExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null)
        {

        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null && canExecuteMethod == null)
                throw new ArgumentNullException("executeMethod");

            this._ExecuteMethod = executeMethod;
            this._CanExecuteMethod = canExecuteMethod;
        }

        bool ICommand.CanExecute(object parameter)
        {
            if (_CanExecuteMethod == null)
                return true;

            // A null parameter becomes default(T), so for T = int a null argument reaches the
            // predicate as 0. A non-null parameter of another type makes the cast throw
            // InvalidCastException.
            return this._CanExecuteMethod((T)(parameter ?? default(T)));
        }

        void ICommand.Execute(object parameter)
        {
            // Uses the same conversion as CanExecute. With no action set, the call does nothing.
            this._ExecuteMethod?.Invoke((T)(parameter ?? default(T)));
        }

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
