/*
 * Generic behavior base that records the attached object and keeps the behavior's BindingContext
 * equal to that object's, so bindings declared on a behavior resolve against the same data.
 */
using Xamarin.Forms;

namespace AuditManager.Behaviors
{
    /// <summary>
    /// Classe base per i behavior
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Oggetto associato
        /// </summary>
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            // A null context is not copied here; the BindingContextChanged subscription picks up a
            // later one.
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Both the event handler and the framework's own notification end here, re-reading the
        /// context from the attached object.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
