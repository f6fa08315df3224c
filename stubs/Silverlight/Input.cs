// Stand-in for Silverlight 2's mouse events, the page that hosts the plug-in, and the namespaces the game imports unused.
using System;
using System.Windows.Controls;

namespace System.Windows.Input
{
    public class MouseEventArgs : EventArgs
    {
        private readonly Point position;

        internal MouseEventArgs(Point position)
        {
            this.position = position;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            double x = position.X;
            double y = position.Y;
            // Only Canvas.Left and Top along the parent chain count; Silverlight also applies
            // layout and transforms.
            for (FrameworkElement element = relativeTo as FrameworkElement; element != null; element = element.Parent)
            {
                x -= Canvas.GetLeft(element);
                y -= Canvas.GetTop(element);
            }
            return new Point(x, y);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position)
            : base(position)
        {
        }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    // The browser page: the script it is handed goes to standard error.
    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

// The game imports these namespaces and uses nothing from them: one empty type each lets the imports compile.
namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}
