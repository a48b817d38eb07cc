/*
 * Turns a named event of the view it is attached to into a call of an ICommand whose Command and
 * CommandParameter can be bound. On attach it finds the event by name with reflection, builds a
 * delegate of the event's own handler type pointing at OnEvent, and subscribes it. On detach it
 * removes that same delegate.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace ClinicalGuidelines.Behaviors
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // A behavior does not share its view's BindingContext by itself, so copying it now and
            // on every change is what lets bindings on Command and CommandParameter resolve.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // EventName must be set before attaching: an unknown or unset name gives null here,
            // and the next line then throws. Because OnEvent takes two objects, CreateDelegate can
            // bind it to any handler type whose arguments are reference types, such as
            // EventHandler or EventHandler<ItemTappedEventArgs>.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            eventHandler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The stored delegate is the very instance that was added, which is what lets
            // RemoveEventHandler find it.
            eventInfo.RemoveEventHandler(bindable, eventHandler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // a plain event (a Button's Clicked) hands on the bound parameter; a list's events hand on their arguments
            var parameter = eventArgs.GetType() == typeof(EventArgs) ? CommandParameter : eventArgs;
            // With no Command, or one whose CanExecute refuses the parameter, the event is
            // dropped.
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
