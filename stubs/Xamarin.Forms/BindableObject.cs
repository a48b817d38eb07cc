// Stand-in for Xamarin.Forms (not served here): bindable objects, bindings and the element tree, no drawing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        internal BindingPropertyChangedDelegate Changed { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
        {
            // Only the name, type, default and propertyChanged are kept, and validateValue and the
            // binding mode are dropped, so any value is stored, unlike Xamarin.Forms, which throws
            // ArgumentException when validateValue rejects a value.
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null),
                Changed = propertyChanged
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);
        }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        private object bindingContext;
        private bool bindingContextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return bindingContext; }
            set
            {
                bindingContextSet = true;
                ChangeBindingContext(value);
            }
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property.PropertyName, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            var old = GetValue(property);
            values[property.PropertyName] = value;
            if (!Equals(old, value))
            {
                property.Changed?.Invoke(this, old, value);
                OnPropertyChanged(property.PropertyName);
            }
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            // The resource is copied once, unlike Xamarin.Forms, which updates the property again
            // when the resource under that key changes.
            SetValue(property, Application.Current.Resources[key]);
        }

        internal void SetBinding(string propertyName, Binding binding)
        {
            bindings[propertyName] = binding;
            binding.Attach(this, propertyName);
        }

        internal T Get<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out var value) ? (T)value : defaultValue;
        }

        internal void Set<T>(T value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            OnPropertyChanged(name);
        }

        internal void InheritBindingContext(object context)
        {
            if (!bindingContextSet)
            {
                ChangeBindingContext(context);
            }
        }

        private void ChangeBindingContext(object value)
        {
            if (ReferenceEquals(bindingContext, value))
            {
                return;
            }
            bindingContext = value;
            foreach (var binding in bindings.Values.ToList())
            {
                binding.Apply();
            }
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class BindingBase
    {
    }

    public sealed class Binding : BindingBase
    {
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> listening = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private BindableObject target;
        private string targetProperty;

        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; } = ".";
        public object Source { get; set; }

        internal void Attach(BindableObject bindable, string propertyName)
        {
            target = bindable;
            targetProperty = propertyName;
            Apply();
        }

        /// <summary>
        /// Values flow only from the source to the target here, since Binding has no Mode, unlike
        /// Xamarin.Forms, whose TwoWay and OneWayToSource bindings write back to the source.
        /// </summary>
        internal void Apply()
        {
            foreach (var (source, handler) in listening)
            {
                source.PropertyChanged -= handler;
            }
            listening.Clear();

            if (Source == null && target.BindingContext == null)
            {
                return;
            }
            XamlLoader.Assign(target, targetProperty, Evaluate(Source ?? target.BindingContext, true));
        }

        // the value at the end of Path; listening, it follows every object on the way
        internal object Evaluate(object value, bool listen = false)
        {
            // Paths are split only on dots and each part is looked up as a property name, so
            // indexer parts such as [0], which Xamarin.Forms accepts, are not handled here.
            foreach (var part in Path.Split('.').Where(p => p.Length > 0))
            {
                if (value == null)
                {
                    break;
                }
                if (listen && value is INotifyPropertyChanged notifying)
                {
                    PropertyChangedEventHandler handler = (s, e) => { if (e.PropertyName == part) Apply(); };
                    notifying.PropertyChanged += handler;
                    listening.Add((notifying, handler));
                }
                value = XamlLoader.FindProperty(value.GetType(), part).GetValue(value);
            }
            return value;
        }
    }

    public class ElementCollection<T> : ObservableCollection<T>
    {
        internal Element Owner { get; set; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Owner?.Adopt(item as BindableObject);
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; internal set; }

        public string ClassId
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        internal NameScope NameScope { get; set; }

        internal virtual IEnumerable<BindableObject> LogicalChildren => Enumerable.Empty<BindableObject>();

        internal ElementCollection<T> Collection<T>()
        {
            return new ElementCollection<T> { Owner = this };
        }

        // sets a property that holds a child element, which takes this element as its parent
        internal void SetChild<T>(T child, [CallerMemberName] string name = null) where T : BindableObject
        {
            Set(child, name);
            Adopt(child);
        }

        internal void Adopt(BindableObject child)
        {
            if (child is Element element)
            {
                element.Parent = this;
            }
            child?.InheritBindingContext(BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.Where(c => c != null))
            {
                child.InheritBindingContext(BindingContext);
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.NameScope.FindByName(name);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    public class NameScope
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public void RegisterName(string name, object scopedElement)
        {
            names[name] = scopedElement;
        }

        public object FindByName(string name)
        {
            // An unknown name throws KeyNotFoundException in this stub, unlike Xamarin.Forms,
            // which returns null.
            return names[name];
        }
    }
}
