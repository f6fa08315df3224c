// Stand-in for Silverlight 2's elements and visual states in System.Windows: only what the game uses; it draws nothing.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Silverlight;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class UIElement
    {
        // Canvas.Left, Canvas.Top and Canvas.ZIndex
        internal double left;
        internal double top;
        internal int zIndex;

        /// <summary>
        /// Silverlight's CaptureMouse returns whether the capture succeeded; this stub returns
        /// nothing and always captures.
        /// </summary>
        public void CaptureMouse()
        {
            Host.Captured = this;
        }

        public void ReleaseMouseCapture()
        {
            if (Host.Captured == this)
                Host.Captured = null;
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> names;
        internal readonly List<VisualStateGroup> visualStateGroups = new List<VisualStateGroup>();

        public event RoutedEventHandler Loaded;

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public FrameworkElement Parent { get; internal set; }
        public string Name { get; set; }

        /// <summary>
        /// In Silverlight this size comes from layout; here it is Width, or the parent's
        /// ActualWidth when Width is NaN.
        /// </summary>
        public double ActualWidth
        {
            get { return double.IsNaN(Width) && Parent != null ? Parent.ActualWidth : Width; }
        }

        public double ActualHeight
        {
            get { return double.IsNaN(Height) && Parent != null ? Parent.ActualHeight : Height; }
        }

        public object FindName(string name)
        {
            object found;
            return names != null && names.TryGetValue(name, out found) ? found : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class VisualState
    {
        public string Name { get; set; }
    }

    public class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    public static class VisualStateManager
    {
        public static IList<VisualStateGroup> GetVisualStateGroups(FrameworkElement element)
        {
            return element.visualStateGroups;
        }

        /// <summary>
        /// Controls other than a UserControl throw InvalidCastException here, and entering a state
        /// runs no storyboards or transitions, unlike Silverlight.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            foreach (VisualStateGroup group in GetVisualStateGroups((FrameworkElement)((UserControl)control).Content))
            {
                foreach (VisualState state in group.States)
                {
                    if (state.Name == stateName)
                    {
                        group.CurrentState = state;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
