// Stand-in for Silverlight 2's controls, panels and shapes: only what the game's files and XAML use; it draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        protected internal virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        protected internal virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        protected internal virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected internal virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected internal virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                content = value;
                ((FrameworkElement)value).Parent = this;
            }
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Silverlight throws when the added element already has a parent; this stub just gives it
        /// the new parent.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            ((FrameworkElement)item).Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
    }

    public class Canvas : Panel
    {
        /// <summary>
        /// These attached values are plain fields on the element here, with no dependency property
        /// or layout pass behind them.
        /// </summary>
        public static double GetLeft(UIElement element)
        {
            return element.left;
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.left = length;
        }

        public static double GetTop(UIElement element)
        {
            return element.top;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.top = length;
        }

        public static int GetZIndex(UIElement element)
        {
            return element.zIndex;
        }

        public static void SetZIndex(UIElement element, int value)
        {
            element.zIndex = value;
        }
    }

    public class Grid : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement
    {
    }

    public class Path : FrameworkElement
    {
    }

    public class Line : FrameworkElement
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
