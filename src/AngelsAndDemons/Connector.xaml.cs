/*
 * Draws a link between two Node controls on a canvas. From and To are child indices into that
 * canvas, and Initialize turns them into node references. Initialize must run before
 * UpdateEndpoints or the crossing tests, because those read FromNode, ToNode and the line
 * coordinates. UpdateEndpoints places the line and both dots on the node rims along the
 * center-to-center direction. The line segment is then used both to test against other connectors'
 * lines and to test against node circles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AngelsAndDemons
{
    public partial class Connector : UserControl
    {
        public Connector()
        {
            InitializeComponent();
        }

        public int From { get; set; }
        public int To { get; set; }
        public bool FromDotOn { get; set; }
        public bool ToDotOn { get; set; }

        public Node FromNode { get; private set; }
        public Node ToNode { get; private set; }

        public void Initialize(Canvas surface)
        {
            // The "as" casts give null if the child at that index is not a Node.
            FromNode = surface.Children[From] as Node;
            ToNode = surface.Children[To] as Node;
            UpdateEndpoints();
        }

        public void UpdateEndpoints() 
        {
            // Worked example: two nodes 110 wide with centers at (55,55) and (355,55) give dx=300,
            // dy=0, distance=300.
            double fromx = Canvas.GetLeft(FromNode) + FromNode.Width / 2;
            double tox = Canvas.GetLeft(ToNode) + ToNode.Width / 2;
            double fromy = Canvas.GetTop(FromNode) + FromNode.Height / 2;
            double toy = Canvas.GetTop(ToNode) + ToNode.Height / 2;
            double dx = tox - fromx;
            double dy = toy - fromy;
            double distance = Math.Sqrt(dx * dx + dy * dy);

            // Each dot's center sits half of (node size minus dot size) from the node center
            // toward the other node, so the dot lies just inside the node's rim.
            Canvas.SetLeft(FromDot, fromx + (FromNode.Width - FromDot.Width) * dx / distance / 2 - FromDot.Width / 2);
            Canvas.SetTop(FromDot, fromy + (FromNode.Height - FromDot.Height) * dy / distance / 2 - FromDot.Height / 2);
            Canvas.SetLeft(ToDot, tox - (ToNode.Width - ToDot.Width) * dx / distance / 2 - ToDot.Width / 2);
            Canvas.SetTop(ToDot, toy - (ToNode.Height - ToDot.Height) * dy / distance / 2 - ToDot.Height / 2);

            // Continuing the example, X1 = 55 + 110*1/2 = 110 and X2 = 355 - 55 = 300, so the line
            // runs from rim to rim.
            Line.X1 = fromx + FromNode.Width * dx / distance / 2;
            Line.Y1 = fromy + FromNode.Height * dy / distance / 2;
            Line.X2 = tox - ToNode.Width * dx / distance / 2;
            Line.Y2 = toy - ToNode.Height * dy / distance / 2;
        }

        public bool CrossesOtherConnector(Connector other)
        {
            return LinesIntersect(Line, other.Line);
        }

        /// <summary>
        /// Treats the node as a circle of radius Width/2 around its center and tests the segment's
        /// closest distance to that center.
        /// </summary>
        public bool TouchesNode(Node node)
        {
            // Check if line touches node
            return DistanceFromPoint(Line, Canvas.GetLeft(node) + node.Width / 2, Canvas.GetTop(node) + node.Height / 2) <= node.Width / 2;
        }

        /// <summary>
        /// Projects the point onto the segment as a fraction param of its length, clamps it to the
        /// nearer endpoint outside 0..1, and returns the Euclidean distance.
        /// </summary>
        private double DistanceFromPoint(Line l, double x, double y)
        {
            double sdx = x - l.X1;
            double sdy = y - l.Y1;

            double a = l.X2 - l.X1;
            double b = l.Y2 - l.Y1;

            double val = sdx * a + sdy * b;
            double len = a * a + b * b;

            double param = val / len;

            double nearestx, nearesty;

            // Example: segment (0,0)-(10,0) and point (15,3) give val=150, len=100, param=1.5, so
            // the nearest point is (10,0) and the distance is sqrt(34), about 5.83.
            if (param < 0)
            {
                nearestx = l.X1;
                nearesty = l.Y1;
            } else if (param > 1)
            {
                nearestx = l.X2;
                nearesty = l.Y2;
            } else 
            {
                nearestx = l.X1 + param * a;
                nearesty = l.Y1 + param * b;
            }

            return Math.Sqrt((x - nearestx) * (x - nearestx) + (y - nearesty) * (y - nearesty));
        }

        private bool LinesIntersect(Line l1, Line l2)
        {
            // Greatly inspired from http://content.gpwiki.org/index.php/Line-Line_intersection
            // Returns true if two lines intersect

            double A1 = l1.Y2 - l1.Y1;
            // Writes each segment's line as A*x + B*y + C = 0; both endpoints satisfy it with
            // these coefficients.
            double B1 = l1.X1 - l1.X2;
            double C1 = l1.X2 * l1.Y1 - l1.X1 * l1.Y2;

            double A2 = l2.Y2 - l2.Y1;
            double B2 = l2.X1 - l2.X2;
            double C2 = l2.X2 * l2.Y1 - l2.X1 * l2.Y2;

            // d is zero for parallel or collinear lines, which are reported as not crossing. This
            // includes a line compared with itself.
            double d = A1 * B2 - A2 * B1;

            if (d == 0)
                return false;

            // Cramer's rule gives the point where the two infinite lines meet.
            double x = (B1 * C2 - B2 * C1) / d;
            double y = (A2 * C1 - A1 * C2) / d;

            // A point on the infinite line that lies inside the segment's bounding box lies on the
            // segment, so checking both boxes confirms that the two segments themselves cross.
            double px1 = Math.Min(l1.X1, l1.X2);
            double px2 = Math.Max(l1.X1, l1.X2);
            double py1 = Math.Min(l1.Y1, l1.Y2);
            double py2 = Math.Max(l1.Y1, l1.Y2);

            if (!(x >= px1 && x <= px2 && y >= py1 && y <= py2))
                return false;

            double qx1 = Math.Min(l2.X1, l2.X2);
            double qx2 = Math.Max(l2.X1, l2.X2);
            double qy1 = Math.Min(l2.Y1, l2.Y2);
            double qy2 = Math.Max(l2.Y1, l2.Y2);

            if (!(x >= qx1 && x <= qx2 && y >= qy1 && y <= qy2))
                return false;

            return true;
        }
    }
}
