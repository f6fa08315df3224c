// Stand-in for the Silverlight 2 browser plug-in: starts the application, loads its page and routes the mouse
// to the controls under the pointer; it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Silverlight
{
    public static class Host
    {
        private static Application application;
        private static Control over;

        internal static UIElement Captured { get; set; }

        public static void Start(Application app, double width, double height)
        {
            application = app;
            Captured = over = null;
            Run(() =>
            {
                app.RaiseStartup();
                FrameworkElement page = (FrameworkElement)app.RootVisual;
                if (double.IsNaN(page.Width))
                    page.Width = width;
                if (double.IsNaN(page.Height))
                    page.Height = height;
                Load(page);
            });
        }

        public static void Move(double x, double y)
        {
            Mouse(x, y, true, (control, e) => control.OnMouseMove(e));
        }

        public static void Down(double x, double y)
        {
            Mouse(x, y, false, (control, e) => control.OnMouseLeftButtonDown(e));
        }

        public static void Up(double x, double y)
        {
            Mouse(x, y, false, (control, e) => control.OnMouseLeftButtonUp(e));
        }

        public static void Stop()
        {
            application.RaiseExit();
        }

        public static IEnumerable<FrameworkElement> Children(FrameworkElement element)
        {
            if (element is Panel panel)
                return panel.Children.Cast<FrameworkElement>();
            if (element is UserControl control && control.Content != null)
                return new[] { (FrameworkElement)control.Content };
            return Enumerable.Empty<FrameworkElement>();
        }

        private static void Load(FrameworkElement element)
        {
            foreach (FrameworkElement child in Children(element))
                Load(child);
            element.RaiseLoaded();
        }

        private static void Mouse(double x, double y, bool move, Action<Control, MouseButtonEventArgs> raise)
        {
            Run(() =>
            {
                MouseButtonEventArgs e = new MouseButtonEventArgs(new Point(x, y));
                Control target = Captured as Control ?? HitTest((FrameworkElement)application.RootVisual, x, y);
                if (move && target != over)
                {
                    over?.OnMouseLeave(e);
                    target?.OnMouseEnter(e);
                    over = target;
                }
                // Only this control gets the event; Silverlight 2 bubbles it up to the parents.
                if (target != null)
                    raise(target, e);
            });
        }

        // The topmost control whose box holds the point: higher ZIndex first, then the later child.
        private static Control HitTest(FrameworkElement element, double x, double y)
        {
            x -= Canvas.GetLeft(element);
            y -= Canvas.GetTop(element);
            foreach (FrameworkElement child in Children(element).Reverse().OrderByDescending(Canvas.GetZIndex))
            {
                Control hit = HitTest(child, x, y);
                if (hit != null)
                    return hit;
            }
            // A NaN Width or Height makes these comparisons false, so such an element is never
            // hit; Silverlight hits what it draws.
            bool inside = x >= 0 && y >= 0 && x < element.Width && y < element.Height;
            return inside ? element as Control : null;
        }

        // What the application's code throws goes to Application.UnhandledException; unhandled there, it stops the host.
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (!application.RaiseUnhandledException(exception))
                    throw;
            }
        }
    }
}
