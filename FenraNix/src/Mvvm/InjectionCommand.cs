/*
 * Implements ICommand by passing Execute and CanExecute to supplied delegates, and lets callers
 * tie CanExecuteChanged to PropertyChanged notifications of an observed object. ListenOn raises it
 * only for one property, named through a lambda expression, while ListenForNotificationFrom raises
 * it for any notification. When a Dispatcher is given, the raise goes through RunInDispatcher.
 * That method runs the action at once on the dispatcher's thread, or queues it from any other
 * thread.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace FenraNix.Mvvm
{
    public class InjectionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public InjectionCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public InjectionCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always run.
            return (canExecute == null) || canExecute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        { 
            execute(parameter);
        }

        /// <summary>
        /// Returns this, so several ListenOn calls can be chained on one command.
        /// </summary>
        public InjectionCommand ListenOn<TObservedType, TPropertyType>(TObservedType viewModel, Expression<Func<TObservedType, TPropertyType>> propertyExpression, Dispatcher dispatcher)
            where TObservedType : INotifyPropertyChanged
        {
            // The name is read once here and compared as a string on each notification.
            string propertyName = GetPropertyName(propertyExpression);

            viewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == propertyName)
                    {
                        if (dispatcher != null)
                        {
                            RunInDispatcher(dispatcher, this.RaiseCanExecuteChanged);
                        }
                        else
                        {
                            RaiseCanExecuteChanged();
                        }
                    }
                };

            return this;
        }

        public void ListenForNotificationFrom<TObservedType>(TObservedType viewModel, Dispatcher dispatcher)
            where TObservedType : INotifyPropertyChanged
        {
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (dispatcher != null)
                {
                    RunInDispatcher(dispatcher, this.RaiseCanExecuteChanged);
                }
                else
                {
                    RaiseCanExecuteChanged();
                }
            };
        }

        private string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> expression)
            where T : INotifyPropertyChanged
        {
            return GetMemberExpression(expression).Member.Name;
        }

        private MemberExpression GetMemberExpression(LambdaExpression lambda)
        {
            MemberExpression memberExpr;
            // A UnaryExpression body appears when the property value is converted, for example x
            // => (object)x.Count boxes a value-type property, and its Operand is the member
            // access; any other kind of body yields null.
            if (lambda.Body is UnaryExpression)
            {
                UnaryExpression unaryExpr = lambda.Body as UnaryExpression;
                memberExpr = unaryExpr.Operand as MemberExpression;
            }
            else
            {
                memberExpr = lambda.Body as MemberExpression;
            }
            return memberExpr;
        }

        public static void RunInDispatcher(Dispatcher dispatcher, Action action)
        {
            RunInDispatcher(dispatcher, DispatcherPriority.Normal, action);
        }

        public static void RunInDispatcher(Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            // A null action does nothing.
            if (action == null)
            {
            }
            else if (dispatcher.CheckAccess())
            {
                // On the dispatcher's own thread the action runs synchronously, and any exception
                // it throws is caught and discarded here.
                try
                {
                    action();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // From another thread the action is queued with BeginInvoke at the given priority,
                // and this method returns without waiting; exceptions are discarded the same way.
                dispatcher.BeginInvoke(priority, new Action(() =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception)
                        {
                        }
                    }));
            }
        }
    }
}
