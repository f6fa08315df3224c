// Stand-in for Silverlight 2's Application, with the XAML reader behind LoadComponent; it draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Silverlight reads a component's XAML from the resource named by a URI that gives an assembly
    /// and a file path; this stub opens the component's own assembly's manifest resource whose name
    /// is the URI's original string.
    /// </summary>
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual { get; set; }

        internal void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        internal void RaiseExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Assembly assembly = component.GetType().Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceLocator.OriginalString))
            {
                Dictionary<string, object> names = new Dictionary<string, object>();
                Fill(component, XDocument.Load(stream).Root, names, assembly);
                if (component is FrameworkElement element)
                    element.names = names;
            }
        }

        // Sets the XAML element's attributes on the target and builds its child elements into it; returns the target.
        private static object Fill(object target, XElement xml, Dictionary<string, object> names, Assembly assembly)
        {
            foreach (XAttribute attribute in xml.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == Xaml + "Class")
                    continue;
                // Namespaced attributes other than x:Name and x:Class, such as x:Key or
                // mc:Ignorable, throw here, whereas Silverlight's parser accepts them.
                if (attribute.Name == Xaml + "Name")
                    names[attribute.Value] = target;
                else if (attribute.Name.Namespace != XNamespace.None)
                    Known<object>(null, attribute);

                string[] parts = attribute.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    MethodInfo setter = Known(FindType(Presentation + parts[0], assembly).GetMethod("Set" + parts[1]), attribute);
                    // Values pass through Convert.ChangeType alone, without the type converters
                    // Silverlight's parser applies, so only properties of primitive types can be
                    // set.
                    setter.Invoke(null, new[] { target, Convert.ChangeType(attribute.Value, setter.GetParameters()[1].ParameterType, CultureInfo.InvariantCulture) });
                }
                else
                {
                    PropertyInfo property = Known(target.GetType().GetProperty(parts[0]), attribute);
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            foreach (XElement child in xml.Elements())
            {
                if (child.Name.LocalName == "VisualStateManager.VisualStateGroups")
                {
                    foreach (XElement group in child.Elements())
                        VisualStateManager.GetVisualStateGroups((FrameworkElement)target).Add((VisualStateGroup)Fill(Activator.CreateInstance(FindType(group.Name, assembly)), group, names, assembly));
                }
                else if (!child.Name.LocalName.Contains('.') || child.HasElements)
                {
                    object content = Fill(Activator.CreateInstance(FindType(child.Name, assembly)), child, names, assembly);
                    if (target is Panel panel)
                        panel.Children.Add((UIElement)content);
                    else if (target is UserControl control)
                        control.Content = (UIElement)content;
                    else
                        Known(target as VisualStateGroup, child).States.Add((VisualState)content);
                }
            }
            return target;
        }

        private static Type FindType(XName name, Assembly assembly)
        {
            Type type = null;
            string ns = name.NamespaceName;
            if (name.Namespace == Presentation)
                type = Array.Find(typeof(Application).Assembly.GetExportedTypes(), t => t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows"));
            else if (ns.StartsWith("clr-namespace:"))
            {
                string fullName = ns.Substring(14).Split(';')[0] + "." + name.LocalName;
                type = typeof(Application).Assembly.GetType(fullName) ?? assembly.GetType(fullName);
            }
            return Known(type, name);
        }

        private static T Known<T>(T found, object xaml) where T : class
        {
            // Silverlight reports XAML it cannot resolve with a XamlParseException; this stub
            // throws InvalidOperationException.
            if (found == null)
                throw new InvalidOperationException("XAML not known to the Silverlight stand-in: " + xaml);
            return found;
        }
    }
}
