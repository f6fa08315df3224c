// Stand-in for the browser page that hosts the Silverlight plug-in: starts the game on a 640x480 plug-in, reads
// the lines "move X Y", "down X Y" and "up X Y" (page coordinates) and prints what the page shows after each.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Silverlight;

namespace SilverlightHost
{
    public static class Program
    {
        public static void Main()
        {
            AngelsAndDemons.App app = new AngelsAndDemons.App();
            Host.Start(app, 640, 480);
            Console.WriteLine(Print((FrameworkElement)app.RootVisual, false));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Action<double, double> action = words.Length != 3 ? null : words[0] switch { "move" => Host.Move, "down" => Host.Down, "up" => Host.Up, _ => null };
                double x, y;
                if (action != null && double.TryParse(words[1], out x) && double.TryParse(words[2], out y))
                {
                    action(x, y);
                    Console.WriteLine(Print((FrameworkElement)app.RootVisual, false));
                }
                else
                    Console.WriteLine("usage: move X Y | down X Y | up X Y");
            }
            Host.Stop();
        }

        // Each control on the page with its position, ZIndex, visual states, texts and lines; and the page's canvases.
        private static string Print(FrameworkElement parent, bool inControl)
        {
            string text = "";
            foreach (FrameworkElement element in Host.Children(parent))
            {
                if (element is Control control)
                {
                    text += string.Format("\n{0} at {1:0.#},{2:0.#} z{3}", control.GetType().Name, Canvas.GetLeft(control), Canvas.GetTop(control), Canvas.GetZIndex(control));
                    foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups((FrameworkElement)((UserControl)control).Content))
                        text += " " + group.Name + "=" + (group.CurrentState == null ? "-" : group.CurrentState.Name);
                }
                else if (element is Canvas && !inControl)
                    text += "\nCanvas " + element.Name + " z" + Canvas.GetZIndex(element);
                else if (element is TextBlock textBlock)
                    text += " \"" + textBlock.Text + "\"";
                else if (element is Line l)
                    text += string.Format(" line {0:0.#},{1:0.#} to {2:0.#},{3:0.#}", l.X1, l.Y1, l.X2, l.Y2);
                text += Print(element, inControl || element is Control);
            }
            return text;
        }
    }
}
