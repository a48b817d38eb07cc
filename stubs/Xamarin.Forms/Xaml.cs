// Stand-in for Xamarin.Forms (not served here): loads each page's embedded .xaml at run time, as the real XAML loader does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds a page at run time from its embedded XAML. Find reads the assembly's .xaml resources,
    /// keyed by their x:Class. XamlLoader then walks the element tree, creates objects by
    /// reflection, and sets plain properties, attached properties, events and markup-extension
    /// values. Each x:Name is registered in one name scope, which is set on the root.
    /// </summary>
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is ignored here, while Xamarin.Forms keeps it in the attribute's
        /// XamlCompilationOptions property.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
        }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlLoader(callingType.Assembly, view).Load(XamlLoader.Find(callingType));
            return view;
        }
    }
}

namespace Xamarin.Forms
{
    internal class XamlLoader
    {
        private const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        private const string Forms = "http://xamarin.com/schemas/2014/forms";
        private static readonly Dictionary<string, XElement> documents = new Dictionary<string, XElement>();
        /// <summary>
        /// In this stub only these three names map to sizes, and each maps to a fixed number,
        /// whereas Xamarin.Forms gets a NamedSize's value from the running platform.
        /// </summary>
        private static readonly Dictionary<string, double> namedSizes = new Dictionary<string, double> { ["Title"] = 24, ["Subtitle"] = 16, ["Large"] = 22 };
        private readonly Assembly local;
        private readonly object root;
        private readonly NameScope scope = new NameScope();

        public XamlLoader(Assembly local, object root)
        {
            this.local = local;
            this.root = root;
        }

        // the embedded .xaml whose x:Class is the type
        public static XElement Find(Type type)
        {
            if (!documents.ContainsKey(type.FullName))
            {
                foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
                {
                    var xaml = XDocument.Load(type.Assembly.GetManifestResourceStream(name)).Root;
                    documents[(string)xaml.Attribute(XName.Get("Class", X)) ?? name] = xaml;
                }
            }
            return documents[type.FullName];
        }

        public void Load(XElement element)
        {
            if (root is Element rootElement)
            {
                rootElement.NameScope = scope;
            }
            Fill(root, element);
        }

        private object Create(XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "DataTemplate")
            {
                return new DataTemplate(() => Create(element.Elements().Single()));
            }
            if (name == "OnPlatform")
            {
                // This always takes the Android attribute, whatever the platform, whereas
                // Xamarin.Forms's OnPlatform picks the value for the platform the app runs on.
                return Convert((string)element.Attribute("Android"), ResolveType(element, (string)element.Attribute(XName.Get("TypeArguments", X))));
            }
            var type = ResolveType(element.Name);
            if (!element.HasElements && element.Value.Trim().Length > 0 && type.GetCustomAttribute<ContentPropertyAttribute>() == null)
            {
                return Convert(element.Value.Trim(), type);
            }
            var obj = Activator.CreateInstance(type);
            Fill(obj, element);
            return obj;
        }

        private void Fill(object obj, XElement element)
        {
            var key = XName.Get("Name", X);
            if (element.Attribute(key) != null)
            {
                scope.RegisterName((string)element.Attribute(key), obj);
            }
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != X))
            {
                var name = attribute.Name.LocalName;
                var value = ProvideValue(attribute.Value, element);
                if (name.Contains('.'))
                {
                    var owner = ResolveType(XName.Get(name.Split('.')[0], attribute.Name.NamespaceName == "" ? Forms : attribute.Name.NamespaceName));
                    SetAttached((BindableObject)obj, owner, name.Split('.')[1], value);
                }
                else if (obj.GetType().GetEvent(name) is EventInfo eventInfo)
                {
                    var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(obj, handler.CreateDelegate(eventInfo.EventHandlerType, root));
                }
                else
                {
                    Set(obj, name, value);
                }
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var owner = ResolveType(XName.Get(name.Split('.')[0], child.Name.NamespaceName));
                    var property = name.Split('.')[1];
                    if (!owner.IsInstanceOfType(obj))
                    {
                        SetAttached((BindableObject)obj, owner, property, Create(child.Elements().Single()));
                    }
                    else if (FindProperty(obj.GetType(), property).GetValue(obj) is IList list && !(list is Array))
                    {
                        foreach (var item in child.Elements())
                        {
                            list.Add(Create(item));
                        }
                    }
                    else
                    {
                        Set(obj, property, Create(child.Elements().Single()));
                    }
                }
                else if (obj is IDictionary<string, object> dictionary)
                {
                    dictionary[(string)child.Attribute(XName.Get("Key", X))] = Create(child);
                }
                else
                {
                    var property = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name;
                    if (FindProperty(obj.GetType(), property).GetValue(obj) is IList list)
                    {
                        list.Add(Create(child));
                    }
                    else
                    {
                        Set(obj, property, Create(child));
                    }
                }
            }
        }

        private static void Set(object obj, string name, object value)
        {
            if (value is Binding binding)
            {
                ((BindableObject)obj).SetBinding(name, binding);
            }
            else
            {
                Assign(obj, name, value);
            }
        }

        private static void SetAttached(BindableObject obj, Type owner, string name, object value)
        {
            var property = (BindableProperty)owner.GetField(name + "Property").GetValue(null);
            obj.SetValue(property, Convert(value, property.ReturnType));
        }

        // a markup extension's value, else the text
        private object ProvideValue(string text, XElement context)
        {
            if (!text.StartsWith("{"))
            {
                return text;
            }
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var named = new Dictionary<string, string>();
            string positional = null;
            var depth = 0;
            var start = space + 1;
            for (var i = start; space >= 0 && i <= body.Length; i++)
            {
                if (i == body.Length || (body[i] == ',' && depth == 0))
                {
                    var argument = body.Substring(start, i - start).Trim();
                    var equals = argument.IndexOf('=');
                    if (equals > 0 && !argument.StartsWith("{"))
                    {
                        named[argument.Substring(0, equals).Trim()] = argument.Substring(equals + 1).Trim();
                    }
                    else
                    {
                        positional = argument;
                    }
                    start = i + 1;
                }
                else if (i < body.Length)
                {
                    depth += body[i] == '{' ? 1 : body[i] == '}' ? -1 : 0;
                }
            }
            switch (kind)
            {
                case "Binding":
                    return new Binding(named.TryGetValue("Path", out var path) ? path : positional ?? ".")
                    {
                        Source = named.TryGetValue("Source", out var source) ? ProvideValue(source, context) : null
                    };
                case "DynamicResource":
                    // The application's resource is read once here, whereas in Xamarin.Forms a
                    // DynamicResource keeps the property updated when the resource changes.
                    return Application.Current.Resources[positional];
                case "x:Reference":
                    return scope.FindByName(positional);
                case "DataTemplate":
                    return new DataTemplate(ResolveType(context, positional));
                default:
                    // Markup extensions other than these four, such as StaticResource or x:Static,
                    // throw here, while Xamarin.Forms supports them.
                    throw new NotSupportedException(text);
            }
        }

        private Type ResolveType(XElement context, string prefixedName)
        {
            var parts = prefixedName.Split(':');
            return ResolveType(parts.Length == 1 ? XName.Get(parts[0], Forms) : context.GetNamespaceOfPrefix(parts[0]) + parts[1]);
        }

        private Type ResolveType(XName name)
        {
            if (name.NamespaceName == Forms)
            {
                return typeof(XamlLoader).Assembly.GetType("Xamarin.Forms." + name.LocalName, true);
            }
            var clr = name.NamespaceName.Substring("clr-namespace:".Length).Split(";assembly=");
            var assembly = clr.Length > 1 ? Assembly.Load(clr[1]) : local;
            return assembly.GetType(clr[0] + "." + name.LocalName, true);
        }

        // sets a property by name, through its BindableProperty where the type declares one
        internal static void Assign(object obj, string name, object value)
        {
            var field = FindField(obj.GetType(), name + "Property");
            if (field?.GetValue(null) is BindableProperty bindable)
            {
                ((BindableObject)obj).SetValue(bindable, Convert(value, bindable.ReturnType));
            }
            else
            {
                var property = FindProperty(obj.GetType(), name);
                property.SetValue(obj, Convert(value, property.PropertyType));
            }
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            throw new MissingMemberException(name);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            return type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
        }

        // a text turned into the type: enums, named values (Color.White), Parse(text), implicit conversions
        private static object Convert(object value, Type type)
        {
            if (!(value is string text) || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(double) && namedSizes.TryGetValue(text, out var size))
            {
                return size;
            }
            if (type == typeof(Type))
            {
                return typeof(XamlLoader).Assembly.GetType("Xamarin.Forms." + text, true);
            }
            var named = type.GetProperty(text, BindingFlags.Static | BindingFlags.Public);
            if (named != null && named.PropertyType == type)
            {
                return named.GetValue(null);
            }
            var parse = type.GetMethod("Parse", new[] { typeof(string), typeof(IFormatProvider) });
            if (parse != null)
            {
                return parse.Invoke(null, new object[] { text, CultureInfo.InvariantCulture });
            }
            var convert = type.GetMethod("Parse", new[] { typeof(string) }) ?? type.GetMethod("op_Implicit", new[] { typeof(string) });
            return convert.Invoke(null, new object[] { text });
        }
    }
}
