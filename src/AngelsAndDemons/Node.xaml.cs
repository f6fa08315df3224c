/*
 * Makes a node draggable on its parent Canvas. Mouse down captures the mouse and records the grab
 * offset. Each move follows the cursor, remembers the last position that passes IsGoodPosition,
 * and raises PositionChanged. Release snaps back to that last good position and raises
 * PositionChanged again. The MouseOver and Normal visual states show hover and, during a drag,
 * whether the current spot is valid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AngelsAndDemons
{
    public partial class Node : UserControl
    {
        private bool captured;
        private Point offset;
        private Point lastPosition;
        /// <summary>
        /// Position the node returns to on release. It starts each drag as the starting position,
        /// so a drag that never reaches a valid spot returns the node to where it began.
        /// </summary>
        private Point lastGoodPosition;

        public event EventHandler PositionChanged;

        public string Letter { get; set; }

        public Node()
        {
            captured = false;
            offset = new Point(0, 0);
            lastPosition = new Point(0, 0);
            lastGoodPosition = new Point(0, 0);

            InitializeComponent();
            Height = Width = 125.0;

            Loaded += new RoutedEventHandler(Node_Loaded);
        }

        private void Node_Loaded(object sender, RoutedEventArgs e)
        {
            LetterText.Text = Letter;
            // Shrinks from 125 to 110 and shifts 7 right and down, so the center moves from
            // left+62.5 to left+62.
            Height = Width = 110.0;
            Canvas.SetLeft(this, Canvas.GetLeft(this) + 7.0);
            Canvas.SetTop(this, Canvas.GetTop(this) + 7.0);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            CaptureMouse();
            captured = true;

            // Raises the dragged node above its siblings; release resets it to 0.
            Canvas.SetZIndex(this, 1);

            double x = e.GetPosition(Canvas).X;
            double y = e.GetPosition(Canvas).Y;

            lastPosition = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
            lastGoodPosition = lastPosition;
            // Keeps the grab point under the cursor. For example, a node at (100,100) clicked at
            // (130,120) gets offset (30,20).
            offset = new Point(x - lastPosition.X, y - lastPosition.Y);

            e.Handled = true;
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (captured)
            {
                double x = e.GetPosition(Canvas).X - offset.X;
                double y = e.GetPosition(Canvas).Y - offset.Y;

                lastPosition = new Point(x, y);

                if (IsGoodPosition(lastPosition.X, lastPosition.Y))
                {
                    lastGoodPosition = lastPosition;
                    VisualStateManager.GoToState(this, "MouseOver", false);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Normal", false);
                }

                // The node follows the cursor even into invalid spots; only release corrects it.
                Canvas.SetLeft(this, lastPosition.X);
                Canvas.SetTop(this, lastPosition.Y);

                if (PositionChanged != null)
                {
                    PositionChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsGoodPosition(double x, double y)
        {
            // The node must fit fully inside the canvas's actual size.
            if (x < 0 || y < 0 || x > Canvas.ActualWidth - Width || y > Canvas.ActualHeight - Height)
                return false;

            // The foreach casts each child to Node, so any non-Node child throws
            // InvalidCastException.
            foreach (Node node in Canvas.Children)
            {
                if (node == this)
                    continue;

                // Compares top-left corners, which equals comparing centers when both nodes are
                // the same size. For example, two 110-wide nodes with corners 100 apart give 10000
                // < 12100, so they overlap.
                double dx = (x - Canvas.GetLeft(node));
                double dy = (y - Canvas.GetTop(node));
                
                double distance = Width / 2 + node.Width / 2;

                if (dx * dx + dy * dy < distance * distance)
                    return false;
            }
            
            return true;
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (captured)
            {
                ReleaseMouseCapture();
                captured = false;

                Canvas.SetLeft(this, lastGoodPosition.X);
                Canvas.SetTop(this, lastGoodPosition.Y);
                Canvas.SetZIndex(this, 0);

                e.Handled = true;

                // Raised again so listeners see the snapped-back position.
                if (PositionChanged != null)
                {
                    PositionChanged(this, EventArgs.Empty);
                }
            }
        }

        private Canvas Canvas
        {
            get
            {
                // Null when the parent is not a Canvas.
                return this.Parent as Canvas;
            }
        }
    }
}
