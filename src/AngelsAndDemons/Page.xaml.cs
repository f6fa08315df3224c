/*
 * Coordinates the Surface canvas of Node controls and the Overlay canvas of Connector controls,
 * whose From and To values index Surface.Children. On load, it hooks each node's PositionChanged
 * event, resolves every connector, and computes crossings. After any move, it re-routes the
 * connectors attached to the moved node and recomputes crossings. UpdateCrossings sets Good or Bad
 * states on nodes and connectors. It shows connector dots only when the layout has no crossings,
 * and raises Overlay above Surface in that case.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace AngelsAndDemons
{
    public partial class Page : UserControl
    {
        public Page()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(Page_Loaded);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook events on nodes, so we can detect when they are moved
            foreach (Node node in Surface.Children)
            {
                node.PositionChanged += new EventHandler(node_PositionChanged);
            }
            // Connectors must be initialized before UpdateCrossings, which reads their line
            // coordinates.
            foreach (Connector connector in Overlay.Children)
            {
                connector.Initialize(Surface);
            }
            UpdateCrossings();
        }

        private void node_PositionChanged(object sender, EventArgs e)
        {
            // Connectors are affected only if one of their endpoints is this node
            foreach (Connector c in Overlay.Children)
            {
                // Reference comparison against the node that raised the event.
                if (c.FromNode == sender || c.ToNode == sender)
                    c.UpdateEndpoints();
            }

            UpdateCrossings();
        }

        private void UpdateCrossings()
        {
            List<bool> nodeCrosses = new List<bool>();
            List<bool> connectorCrosses = new List<bool>();
            bool valid = true;

            // Lists are parallel to Surface.Children and Overlay.Children. A node in an invalid
            // position is marked Bad here but does not clear valid.
            for (int i = 0; i < Surface.Children.Count; i++)
                nodeCrosses.Add(!((Node)Surface.Children[i]).IsGoodPosition(Canvas.GetLeft(Surface.Children[i]), Canvas.GetTop(Surface.Children[i])));

            for (int i = 0; i < Overlay.Children.Count; i++)
                connectorCrosses.Add(false);

            for (int i = 0; i < Overlay.Children.Count; i++)
            {
                // j starts at i so each pair is tested once. The i==j case never matches because
                // LinesIntersect returns false for identical lines.
                for (int j = i; j < Overlay.Children.Count; j++)
                {
                    if (((Connector)Overlay.Children[i]).CrossesOtherConnector((Connector)Overlay.Children[j]))
                    {
                        connectorCrosses[i] = true;
                        connectorCrosses[j] = true;
                        // From and To must be valid Surface indices, or these writes throw.
                        nodeCrosses[((Connector)Overlay.Children[i]).From] = true;
                        nodeCrosses[((Connector)Overlay.Children[i]).To] = true;
                        nodeCrosses[((Connector)Overlay.Children[j]).From] = true;
                        nodeCrosses[((Connector)Overlay.Children[j]).To] = true;
                        valid = false;
                    }
                }

                for (int j = 0; j < Surface.Children.Count; j++)
                {
                    Node node = (Node)Surface.Children[j];
                    // A connector's own endpoint nodes are skipped, since their centers lie within
                    // a radius of the line's ends.
                    if (node != ((Connector)Overlay.Children[i]).FromNode && node != ((Connector)Overlay.Children[i]).ToNode && ((Connector)Overlay.Children[i]).TouchesNode(node))
                    {
                        connectorCrosses[i] = true;
                        nodeCrosses[((Connector)Overlay.Children[i]).From] = true;
                        nodeCrosses[((Connector)Overlay.Children[i]).To] = true;
                        nodeCrosses[j] = true;
                        valid = false;
                    }
                }
            }

            for (int i = 0; i < Surface.Children.Count; i++)
                VisualStateManager.GoToState((Node)Surface.Children[i], nodeCrosses[i] ? "Bad" : "Good", true);

            for (int i = 0; i < Overlay.Children.Count; i++)
            {
                Connector connector = (Connector)Overlay.Children[i];
                VisualStateManager.GoToState(connector, connectorCrosses[i] ? "Bad" : "Good", true);

                string state = "FromOffToOff";
                if (valid)
                {
                    if (connector.FromDotOn && connector.ToDotOn)
                        state = "FromOnToOn";
                    else if (connector.FromDotOn)
                        state = "FromOnToOff";
                    else if (connector.ToDotOn)
                        state = "FromOffToOn";
                }

                VisualStateManager.GoToState(connector, state, true);

            }

            // When valid, Overlay gets Z-index 1 and is drawn above Surface; otherwise it gets 0.
            Canvas.SetZIndex(Overlay, valid ? 1 : 0);
        }
    }
}
