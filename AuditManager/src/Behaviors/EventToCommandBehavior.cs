/*
 * Runs a command when the attached view raises the event named by EventName. The command receives
 * CommandParameter when set, otherwise the event args passed through Converter, otherwise the
 * event args themselves; it runs only when CanExecute allows it.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace AuditManager.Behaviors
{
    /// <summary>
    /// Behavior che collega un evento del controllo a un comando
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// Only EventName reacts to changes. The other three properties are read afresh on every
        /// event, so rebinding them needs no re-registration.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// The exact delegate that was added is kept, since RemoveEventHandler needs that same
        /// instance to unhook.
        /// </summary>
        EventInfo eventInfo;
        Delegate eventHandler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter Converter { get => (IValueConverter)GetValue(ConverterProperty); set => SetValue(ConverterProperty, value); }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // OnEventNameChanged skips a name set before attaching, so that name is registered
            // here once a view exists.
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Unhooked before the base class forgets the attached view.
            DeregisterEvent();
            base.OnDetachingFrom(bindable);
        }

        void RegisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null)
                return;

            // GetRuntimeEvent also finds public events declared on base types. A misspelled name
            // fails here and throws while attaching.
            eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
                throw new ArgumentException($"EventToCommandBehavior: can't register the '{name}' event.");

            // OnEvent takes (object, object), so by delegate contravariance it binds to any
            // handler type whose sender and args are reference types, such as
            // EventHandler<TextChangedEventArgs>.
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, eventHandler);
        }

        void DeregisterEvent()
        {
            if (eventInfo != null && eventHandler != null && AssociatedObject != null)
                eventInfo.RemoveEventHandler(AssociatedObject, eventHandler);

            // Cleared even when no view is attached, so a later RegisterEvent starts clean.
            eventInfo = null;
            eventHandler = null;
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            object parameter;
            // A set CommandParameter wins over the event args even when a Converter is also set.
            // The converter gets no parameter and no culture.
            if (CommandParameter != null)
                parameter = CommandParameter;
            else if (Converter != null)
                parameter = Converter.Convert(eventArgs, typeof(object), null, null);
            else
                parameter = eventArgs;

            // A command that refuses the parameter is skipped silently.
            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }

        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            // Before attaching there is nothing to hook; OnAttachedTo will use the new name.
            if (behavior.AssociatedObject == null)
                return;

            // The old event is unhooked first, so renaming EventName never leaves two handlers.
            behavior.DeregisterEvent();
            behavior.RegisterEvent((string)newValue);
        }
    }
}
