using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Silverlight;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AngelsAndDemons.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Host.Start resets capture and hover, raises Startup and then Loaded on every element,
        /// and the test fails unless the root visual is exactly a Page.
        /// </summary>
        private static Page Start()
        {
            App app = new App();
            Host.Start(app, 640, 480);
            return Assert.IsType<Page>(app.RootVisual);
        }

        private static Node NodeAt(Page page, int index)
        {
            return (Node)page.Surface.Children[index];
        }

        private static Connector ConnectorAt(Page page, int index)
        {
            return (Connector)page.Overlay.Children[index];
        }

        private static string State(UIElement control, string group)
        {
            // Single throws unless exactly one group has this name; a group that has not yet
            // entered a state gives null.
            return VisualStateManager.GetVisualStateGroups((FrameworkElement)((UserControl)control).Content).Single(g => g.Name == group).CurrentState?.Name;
        }

        /// <summary>
        /// Words follow child order, so each expected string below reads by node or connector
        /// index; a child with no current state adds an empty word.
        /// </summary>
        private static string States(Canvas canvas, string group = "GoodBadStatus")
        {
            return string.Join(" ", canvas.Children.Select(c => State(c, group)));
        }

        private static void Place(Page page, int node, double left, double top)
        {
            Canvas.SetLeft(NodeAt(page, node), left);
            Canvas.SetTop(NodeAt(page, node), top);
            // Canvas.SetLeft and SetTop only store the position, so each connector must recompute
            // its endpoints before the crossing and touching checks.
            foreach (Connector connector in page.Overlay.Children)
                connector.UpdateEndpoints();
        }

        [Fact]
        public void StartShowsTheLettersAndJudgesTheCrossings()
        {
            Page page = Start();

            Assert.Equal("ANGELS", string.Concat(page.Surface.Children.Select(n => ((Node)n).LetterText.Text)));
            Assert.Equal("Bad Bad Good Bad Bad Bad", States(page.Surface));
            Assert.Equal("Bad Good Good Bad Bad Good Bad", States(page.Overlay));
            Assert.DoesNotContain("On", States(page.Overlay, "DotStatus"));
            Assert.Equal(0, Canvas.GetZIndex(page.Overlay));
        }

        [Fact]
        public void HoverPutsANodeInMouseOverAndOffItInNormal()
        {
            Page page = Start();

            // The first point is expected to fall on node 0's box and the second on no node.
            Host.Move(112, 392);
            Assert.Equal("MouseOver", State(NodeAt(page, 0), "CommonStates"));
            Host.Move(300, 250);
            Assert.Equal("Normal", State(NodeAt(page, 0), "CommonStates"));
        }

        [Fact]
        public void DragMovesTheNodeAndItsConnectorsAndJudgesAgain()
        {
            Page page = Start();

            // The press is expected to grab node 4, and the move leaves its corner at 377, 337,
            // which is 55 short of the pointer on each axis.
            Host.Down(72, 252);
            Host.Move(432, 392);

            Assert.Equal(new Point(377, 337), new Point(Canvas.GetLeft(NodeAt(page, 4)), Canvas.GetTop(NodeAt(page, 4))));
            Connector el = ConnectorAt(page, 3);
            // The endpoint is expected 55 units from the pointer, compared to 6 decimal places.
            Assert.Equal(55, Math.Sqrt(Math.Pow(el.Line.X1 - 432, 2) + Math.Pow(el.Line.Y1 - 392, 2)), 6);
            Assert.Equal("Good Good Good Good Good Bad Good", States(page.Overlay));
        }

        [Fact]
        public void DropOnABadSpotGoesBackToTheLastGoodSpot()
        {
            Page page = Start();
            Node a = NodeAt(page, 0);

            Host.Down(112, 392);
            Host.Move(262, 262);
            Host.Move(432, 155);
            // While node 0 is held over a bad spot, its CommonStates group is expected to be
            // Normal rather than MouseOver.
            Assert.Equal("Normal", State(a, "CommonStates"));
            Host.Up(432, 155);

            // 207, 207 is again 55 short of the earlier pointer at 262, 262, which puts the node
            // back where the last good move left it.
            Assert.Equal(new Point(207, 207), new Point(Canvas.GetLeft(a), Canvas.GetTop(a)));
        }

        [Fact]
        public void TheReadmeLinesSolveThePuzzle()
        {
            Page page = Start();
            // Only whole lines of the form "down|move|up X Y" with integer coordinates are used;
            // README.md must sit in the test output directory.
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "README.md"))
                .Where(l => Regex.IsMatch(l, @"^(down|move|up) \d+ \d+$")).ToArray();
            // This guards against passing with no moves when no lines match.
            Assert.NotEmpty(lines);

            foreach (string[] words in lines.Select(l => l.Split(' ')))
                (words[0] == "down" ? Host.Down : words[0] == "up" ? Host.Up : (Action<double, double>)Host.Move)(double.Parse(words[1]), double.Parse(words[2]));

            Assert.DoesNotContain("Bad", States(page.Surface) + States(page.Overlay));
            // The overlay starts at ZIndex 0 and is expected to rise to 1 once the puzzle is
            // solved.
            Assert.Equal(1, Canvas.GetZIndex(page.Overlay));
            Assert.All(page.Overlay.Children.Cast<Connector>(), c =>
                Assert.Equal("From" + (c.FromDotOn ? "On" : "Off") + "To" + (c.ToDotOn ? "On" : "Off"), State(c, "DotStatus")));
        }

        [Fact]
        public void AnErrorInTheGameIsHandledAndReportedToThePage()
        {
            Page page = Start();
            // A TextBlock among the nodes is expected to break a cast in the game's drag code.
            page.Surface.Children.Add(new TextBlock());
            StringWriter error = new StringWriter();
            TextWriter standardError = Console.Error;
            // The game's handler is expected to report through HtmlPage.Window.Eval, which this
            // host writes to standard error, so the error stream is captured and then restored in
            // finally.
            Console.SetError(error);
            try
            {
                // Host.Run rethrows unless UnhandledException marks the error handled, so this
                // test passes only if the game handles it.
                Host.Down(72, 252);
                Host.Move(80, 260);
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application: Unable to cast object of type 'System.Windows.Controls.TextBlock'", error.ToString());
        }

        [Fact]
        public void ConnectorsCrossOnlyWhenTheirLinesCrossAwayFromASharedNode()
        {
            Page page = Start();
            // Nodes 0 and 1 lie on the row at 100, and nodes 2 and 3 on the column at 150 between
            // them.
            Place(page, 0, 0, 100);
            Place(page, 1, 300, 100);
            Place(page, 2, 150, 0);
            Place(page, 3, 150, 250);
            Assert.True(ConnectorAt(page, 0).CrossesOtherConnector(ConnectorAt(page, 2)));

            // Moving the column to 450, past node 1 at 300, is expected to clear the crossing.
            Place(page, 2, 450, 0);
            Place(page, 3, 450, 250);
            Assert.False(ConnectorAt(page, 0).CrossesOtherConnector(ConnectorAt(page, 2)));
            Assert.False(ConnectorAt(page, 0).CrossesOtherConnector(ConnectorAt(page, 1)));
        }

        [Fact]
        public void AConnectorTouchesANodeItRunsThrough()
        {
            Page page = Start();
            Place(page, 0, 0, 100);
            Place(page, 1, 300, 100);

            // Node 4 here sits 20 below the row running from node 0 to node 1; at 420 it lies past
            // node 1.
            Place(page, 4, 150, 120);
            Assert.True(ConnectorAt(page, 0).TouchesNode(NodeAt(page, 4)));
            Place(page, 4, 420, 100);
            Assert.False(ConnectorAt(page, 0).TouchesNode(NodeAt(page, 4)));
        }

        [Fact]
        public void AGoodPositionIsOnTheBoardAndClearOfTheOtherNodes()
        {
            Node a = NodeAt(Start(), 0);

            // 207, 207 is the spot the drop test returns to, so it must stay good.
            Assert.False(a.IsGoodPosition(531, 200));
            Assert.False(a.IsGoodPosition(377, 100));
            Assert.True(a.IsGoodPosition(207, 207));
        }
    }
}
